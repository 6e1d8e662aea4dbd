/*
 * Links one rule record to a scheduled job. The constructor deserializes the inherited Params into
 * a private parameter object. The three lifecycle overrides call ClientServer_AirflowService with
 * a job id built from the rule's Id. Creation sends the template name, that id and a placeholder
 * map; update sends only IsActive and deletion only the id, so all three reach the same job while
 * Id is unchanged.
 */
using System;
using System.Collections.Generic;
using DataManagerAPI.Databases.RetailCamControlPanel;
using FensaTix.Service;
using FensaTix.Utility;

namespace FensaTix.DomainObject
{
    public class ClientServer_ServerMonitoringHealthCheckRule : ClientServer_Rule
    {
        protected string ServerMonitoringRuleTemplate_evaluation { get; set; } = "server_monitoring_healthcheck_rule_template";
        private readonly ClientServer_ServerMonitoringRuleParams _paramObject;
        
        public ClientServer_ServerMonitoringHealthCheckRule(Rules ruleEntity) : base(ruleEntity)
        {
            // Any deserialization failure is replaced by a generic exception without the inner
            // one, so the rule cannot be constructed from unreadable params.
            try
            {
                _paramObject = Params.Deserialize<ClientServer_ServerMonitoringRuleParams>();
            }
            catch
            {
                throw new Exception("Failed to deserialize params");
            }
        }

        protected string ConstructDagId()
        {
            // With Id 42 this yields server_monitoring_healthcheck_rules__rule_42; update and
            // delete rebuild the same string to address the job that creation registered.
            return $@"server_monitoring_healthcheck_rules__rule_{Id}";
        }

        public override void OnRuleCreated()
        {
            ClientServer_AirflowService.CreateRule(ServerMonitoringRuleTemplate_evaluation, ConstructDagId(),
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
                {"DagDescription", "Server Monitoring Dashboard"},
                
            };
        }

        private class ClientServer_ServerMonitoringRuleParams
        {
            public Guid? ServerId { get; set; }
            public int? ThresholdValue { get; set; }
            public string AggregratedHealth { get; set; }
            public string HealthCheckType { get; set; }
        }
    }
}
