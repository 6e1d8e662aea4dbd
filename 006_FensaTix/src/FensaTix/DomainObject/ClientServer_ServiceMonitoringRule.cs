/*
 * Maps a service heartbeat rule onto a scheduled job in the same way as the other rule types. The
 * constructor deserializes the inherited Params, and the create, update and delete hooks pass a
 * job id derived from Id to ClientServer_AirflowService. The parameter class has no properties, so
 * the only thing that matters is whether Params can be deserialized. The placeholder map carries
 * just the id and a fixed description.
 */
using System;
using System.Collections.Generic;
using DataManagerAPI.Databases.RetailCamControlPanel;
using FensaTix.Service;
using FensaTix.Utility;

namespace FensaTix.DomainObject
{
    public class ClientServer_ServiceMonitoringRule : ClientServer_Rule
    {
        protected string ServiceMonitoringRuleTemplate_evaluation { get; set; } = "service_heartbeat_processing_rule_template";
        private readonly ClientServer_ServiceMonitoringRuleParams _paramObject;
        
        public ClientServer_ServiceMonitoringRule(Rules ruleEntity) : base(ruleEntity)
        {
            try
            {
                _paramObject = Params.Deserialize<ClientServer_ServiceMonitoringRuleParams>();
            }
            catch
            {
                throw new Exception("Failed to deserialize params");
            }
        }

        protected string ConstructDagId()
        {
            // For Id 7 the id is service_monitoring_rules__rule_7.
            return $@"service_monitoring_rules__rule_{Id}";
        }

        public override void OnRuleCreated()
        {
            ClientServer_AirflowService.CreateRule(ServiceMonitoringRuleTemplate_evaluation, ConstructDagId(),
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
            // Only OnRuleCreated sends this map, together with the template name; update and
            // delete send none of it, so edits here affect only jobs created afterwards.
            return new Dictionary<string, string>()
            {
                {"DagId", ConstructDagId()},
                {"DagDescription", "Service Monitoring Dashboard"},
            };
        }

        private class ClientServer_ServiceMonitoringRuleParams
        {
        }
    }
}
