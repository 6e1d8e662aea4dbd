/*
 * Maps a stored rule to the ClientServer_Rule subclass that sets up its workflow. It works either
 * from an id, looked up through RulesRepository, or from an already loaded Rules row. The by-id
 * path turns a missing row into a TORTELIOException with status 404. Both paths then meet in the
 * switch on RuleType, which covers 29 kinds, and any other stored number throws
 * InvalidTypeException.
 */
using DataManagerAPI.Databases.RetailCamControlPanel;
using ElleTec.DomainObject;
using FensaTix.Repository;
using FensaTix.TORTELIOEnum;
using FensaTix.TORTELIOException;

namespace FensaTix.DomainObject
{
    /// <summary>
    /// Builds the rule of a Rules row: the class its RuleType names.
    /// </summary>
    public static class ClientServer_RuleFactory
    {
        /// <summary>
        /// Throws before any rule type is looked at when no Rules row has this id, so the 404
        /// always means the row is missing, not that its type is unknown.
        /// </summary>
        public static ClientServer_Rule CreateInstance(long ruleId)
        {
            Rules ruleEntity = new RulesRepository().GetOne(r => r.Id == ruleId);
            if (ruleEntity == null)
            {
                // Named in full because TORTELIOException is also the imported namespace that
                // holds the class.
                throw new TORTELIOException.TORTELIOException($"Rule {ruleId} not found", 404);
            }
            return CreateInstance(ruleEntity);
        }

        /// <summary>
        /// The enum cast checks nothing, so any RuleType number with no case here reaches default,
        /// including one the enum does not define. Each constructor gets the same row, so Id,
        /// CompanyId, IsActive and Params come from it, and a blank Params becomes the kind's
        /// defaults in the base constructor.
        /// </summary>
        public static ClientServer_Rule CreateInstance(Rules ruleEntity)
        {
            switch ((RuleType)ruleEntity.RuleType)
            {
                // A new rule kind needs a case here as well as its enum member, or every row of
                // that type fails in default.
                case RuleType.ActiveLeadsTag: return new ClientServer_ActiveLeadsTagRule(ruleEntity);
                case RuleType.ActiveLeadsUntag: return new ClientServer_ActiveLeadsUntagRule(ruleEntity);
                case RuleType.ActiveTrialTagUntag: return new ClientServer_ActiveTrialTagUntagRule(ruleEntity);
                case RuleType.ActualBillingSummaryGeneration: return new ClientServer_ActualBillingSummaryGenerationRule(ruleEntity);
                case RuleType.AutoReplyEvaluator: return new ClientServer_AutoReplyEvaluatorRule(ruleEntity);
                case RuleType.CallCRMStillConsideringTORTELIO: return new ClientServer_CallCRMStillConsideringTORTELIORule(ruleEntity);
                case RuleType.CallOverdueProcessing: return new ClientServer_CallOverdueProcessingRule(ruleEntity);
                case RuleType.CallProposalSentButNoReplyNWNC: return new ClientServer_CallProposalSentButNoReplyNWNCRule(ruleEntity);
                case RuleType.DeviceFullStorageProcessing: return new ClientServer_DeviceFullStorageProcessingRule(ruleEntity);
                case RuleType.DeviceHighTemperatureProcessing: return new ClientServer_DeviceHighTemperatureProcessingRule(ruleEntity);
                case RuleType.DeviceLowStorageProcessing: return new ClientServer_DeviceLowStorageProcessingRule(ruleEntity);
                case RuleType.DeviceNoPowerProcessing: return new ClientServer_DeviceNoPowerProcessingRule(ruleEntity);
                case RuleType.DeviceOfflineAlert: return new ClientServer_DeviceOfflineAlertRule(ruleEntity);
                case RuleType.DeviceOfflineProcessing: return new ClientServer_DeviceOfflineProcessingRule(ruleEntity);
                case RuleType.DeviceParamApplyFailedProcessing: return new ClientServer_DeviceParamApplyFailedProcessingRule(ruleEntity);
                case RuleType.DeviceRaspicamNotRunningProcessing: return new ClientServer_DeviceRaspicamNotRunningProcessingRule(ruleEntity);
                case RuleType.DeviceReadinessProcessing: return new ClientServer_DeviceReadinessProcessingRule(ruleEntity);
                case RuleType.DeviceRebootProcessing: return new ClientServer_DeviceRebootProcessingRule(ruleEntity);
                case RuleType.DeviceSuspectedOfflineProcessing: return new ClientServer_DeviceSuspectedOfflineProcessingRule(ruleEntity);
                case RuleType.DeviceWifiCountingActivationProcessing: return new ClientServer_DeviceWifiCountingActivationProcessingRule(ruleEntity);
                case RuleType.DeviceWifiModuleActivationProcessing: return new ClientServer_DeviceWifiModuleActivationProcessingRule(ruleEntity);
                case RuleType.DeviceWifiSSIDActivationProcessing: return new ClientServer_DeviceWifiSSIDActivationProcessingRule(ruleEntity);
                case RuleType.ServerMonitoringHealthCheck: return new ClientServer_ServerMonitoringHealthCheckRule(ruleEntity);
                case RuleType.ServiceMonitoring: return new ClientServer_ServiceMonitoringRule(ruleEntity);
                case RuleType.SiteDiscrepancyProcessing: return new ClientServer_SiteDiscrepancyProcessingRule(ruleEntity);
                case RuleType.VisitorInMonitor: return new ClientServer_VisitorInMonitorRule(ruleEntity);
                case RuleType.WashroomUsageBreached: return new ClientServer_WashroomUsageBreachedRule(ruleEntity);
                case RuleType.WeatherDataIngestionProcessing: return new ClientServer_WeatherDataIngestionProcessingRule(ruleEntity);
                // Out of name order, which has no effect since each case matches exactly one
                // value.
                case RuleType.AutoScalingOnFootfallCountProcessing: return new ClientServer_AutoScalingOnFootfallCountProcessingRule(ruleEntity);
                // Nothing is built for an unknown type, so no workflow is touched for such a row.
                default:
                    throw new InvalidTypeException("Unknown rule type", ruleEntity.RuleType.ToString());
            }
        }
    }
}
