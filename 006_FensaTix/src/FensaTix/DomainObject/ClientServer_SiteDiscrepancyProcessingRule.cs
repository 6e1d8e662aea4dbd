/*
 * Turns a site discrepancy rule into a scheduled job whose creation receives the rule's
 * thresholds. The constructor deserializes the inherited Params into a tag threshold, an untag
 * threshold and a period in days. Creation passes these, along with the job id, to
 * ClientServer_AirflowService. Update only toggles IsActive and delete only removes by id, so
 * threshold changes made after creation are not sent by these hooks.
 */
using System;
using System.Collections.Generic;
using DataManagerAPI.Databases.RetailCamControlPanel;
using FensaTix.Service;
using FensaTix.Utility;

namespace FensaTix.DomainObject
{
    public class ClientServer_SiteDiscrepancyProcessingRule : ClientServer_Rule
    {
        protected string HighDiscrepancyRuleTemplate_evaluation { get; set; } = "site_discrepancy_processing_rule_template";
        private readonly ClientServer_SiteDiscrepancyProcessingRuleParams _paramObject;
        
        public ClientServer_SiteDiscrepancyProcessingRule(Rules ruleEntity) : base(ruleEntity)
        {
            try
            {
                // A failure is rethrown as a generic exception, so no instance exists whose params
                // failed to deserialize.
                _paramObject = Params.Deserialize<ClientServer_SiteDiscrepancyProcessingRuleParams>();
            }
            catch
            {
                throw new Exception("Failed to deserialize params");
            }
        }

        protected string ConstructDagId()
        {
            return $@"site_discrepancy_processing__rule_{Id}";
        }

        public override void OnRuleCreated()
        {
            ClientServer_AirflowService.CreateRule(HighDiscrepancyRuleTemplate_evaluation, ConstructDagId(),
                GetValuesToReplaceForPlacement());
        }

        public override void OnRuleUpdated()
        {
            ClientServer_AirflowService
                .SetActiveRule(ConstructDagId(), IsActive);
        }

        public override void OnRuleDeleted()
        {
            ClientServer_AirflowService.DeleteRule(ConstructDagId());
        }

        protected Dictionary<string, string> GetValuesToReplaceForPlacement()
        {
            return new Dictionary<string, string>()
            {
                {"DagId", ConstructDagId()},
                {"DagDescription", "Auto Tag IN/OUT discrepancy"},
                {"ruleParam_TagThresholdValue", _paramObject.DiscrepancyThresholdValueForTag.ToString()},
                {"ruleParam_UntagThresholdValue", _paramObject.DiscrepancyThresholdValueForUntag.ToString()},
                {"ruleParam_PeriodDayCount", _paramObject.PeriodDayCount.ToString()},
            };
        }

        private class ClientServer_SiteDiscrepancyProcessingRuleParams
        {
            public double DiscrepancyThresholdValueForTag { get; set; }
            public double DiscrepancyThresholdValueForUntag { get; set; }
            /// <summary>
            /// The initializer gives 3 unless deserialization sets this property; if it is set to
            /// null, ToString yields an empty string in the placeholder map.
            /// </summary>
            public long? PeriodDayCount { get; set; } = 3;
        }
    }
}
