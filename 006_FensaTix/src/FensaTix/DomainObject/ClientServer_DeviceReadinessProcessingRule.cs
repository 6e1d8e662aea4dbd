/*
 * Ties a stored rule entity to a device-readiness processing DAG in the airflow service. Creation
 * passes the template name, an Id-based DAG id and a two-entry map. Update passes only the active
 * flag, and deletion passes only the id. Params is deserialized into an empty class, so it affects
 * nothing but whether construction succeeds.
 */
using FensaTix.Utility;
using System;
using System.Collections.Generic;

namespace FensaTix.DomainObject
{
    public class ClientServer_DeviceReadinessProcessingRule : ClientServer_Rule
    {
        private readonly ClientServer_DeviceReadinessProcessingRuleParams _paramObject;
        protected string DeviceReadinessProcessingRuleTemplate { get; set; } = "device_readiness_processing_rule_template";

        public ClientServer_DeviceReadinessProcessingRule(DataManagerAPI.Databases.RetailCamControlPanel.Rules ruleEntity) : base(ruleEntity)
        {
            try
            {
                _paramObject = Params.Deserialize<ClientServer_DeviceReadinessProcessingRuleParams>();
            }
            catch
            {
                // Construction fails with only this message whenever Params cannot be
                // deserialized.
                throw new Exception("Failed to deserialize params");
            }
        }

        protected string ConstructDagId()
        {
            // Id 4 yields device_readiness_processing__rule_4.
            return $"device_readiness_processing__rule_{Id}";
        }

        public override void OnRuleCreated()
        {
            Service.ClientServer_AirflowService.CreateRule(DeviceReadinessProcessingRuleTemplate, ConstructDagId(), GetValuesToReplaceForPlacement());
        }

        public override void OnRuleUpdated()
        {
            Service.ClientServer_AirflowService.SetActiveRule(ConstructDagId(), IsActive);
        }

        public override void OnRuleDeleted()
        {
            Service.ClientServer_AirflowService.DeleteRule(ConstructDagId());
        }

        protected Dictionary<string, string> GetValuesToReplaceForPlacement()
        {
            return new Dictionary<string, string>()
            {
                {"DagId", ConstructDagId() },
                {"DagDescription","Tag active device" }
            };
        }

        class ClientServer_DeviceReadinessProcessingRuleParams
        {
        }
    }
}
