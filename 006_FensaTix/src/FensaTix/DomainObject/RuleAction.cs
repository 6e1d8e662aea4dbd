/*
 * Base for rule actions, built from a stored RuleEngineActions entity. The constructor copies the
 * id, the gateway (cast to MessageGateway), the rule id and the payload into read-only properties.
 * Subclasses turn the payload into message objects, and may only change it through UpdatePayload.
 */
using DataManagerAPI.Databases.RetailCamControlPanel;
using FensaTix.TORTELIOEnum;
using System.Collections.Generic;

namespace FensaTix.DomainObject
{
    public abstract class RuleAction
    {
        private readonly RuleEngineActions _ruleEngineActionEntity;

        public abstract List<object> ConstructMessageObjects();
        
        public long Id { get; }
        public MessageGateway Gateway { get; }
        public string Payload { get; private set; }
        public long RuleId { get; }

        protected RuleAction(RuleEngineActions ruleActionEntity)
        {
            _ruleEngineActionEntity = ruleActionEntity;
            Id = _ruleEngineActionEntity.Id;
            Gateway = (MessageGateway)_ruleEngineActionEntity.Gateway;
            RuleId = _ruleEngineActionEntity.RuleId;
            Payload = _ruleEngineActionEntity.Payload;
        }

        /// <summary>
        /// Sets the entity's Payload and this object's Payload together, so the two stay the same
        /// after any update.
        /// </summary>
        public virtual void UpdatePayload(string payload)
        {
            _ruleEngineActionEntity.Payload = Payload = payload;
        }
    }
}
