/*
 * Builds the RuleAction for a RuleEngineActions row from its Gateway number. Only
 * ControlPanelNotification is handled.
 */
using DataManagerAPI.Databases.RetailCamControlPanel;
using FensaTix.TORTELIOEnum;
using FensaTix.TORTELIOException;

namespace FensaTix.DomainObject
{
    /// <summary>
    /// Builds the action of a RuleEngineActions row: the class of its gateway.
    /// </summary>
    public static class RuleActionFactory
    {
        public static RuleAction CreateInstance(RuleEngineActions ruleActionEntity)
        {
            switch ((MessageGateway)ruleActionEntity.Gateway)
            {
                case MessageGateway.ControlPanelNotification:
                    return new ControlPanelNotificationRuleAction(ruleActionEntity);
                // Every other gateway value throws InvalidTypeException naming it.
                default:
                    throw new InvalidTypeException("Unknown message gateway", ruleActionEntity.Gateway.ToString());
            }
        }
    }
}
