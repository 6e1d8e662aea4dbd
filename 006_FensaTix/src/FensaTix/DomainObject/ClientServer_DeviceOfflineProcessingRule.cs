/*
 * Links a stored rule entity to a device-offline processing DAG in the airflow service. Creation
 * passes a template name, an Id-based DAG id and a map holding only the id and a fixed
 * description. Update passes just the active flag, and deletion passes just the id. The params
 * class is empty, so Params is deserialized only to validate it.
 */
using FensaTix.Utility;
using System;
using System.Collections.Generic;

namespace FensaTix.DomainObject
{
    public class ClientServer_DeviceOfflineProcessingRule : ClientServer_Rule
    {
        private readonly ClientServer_DeviceOfflineProcessingRuleParams _paramObject;
        protected string DeviceOfflineProcessingRuleTemplate { get; set; } = "device_offline_processing_rule_template";

        public ClientServer_DeviceOfflineProcessingRule(DataManagerAPI.Databases.RetailCamControlPanel.Rules ruleEntity) : base(ruleEntity)
        {
            try
            {
                // Params that cannot be deserialized make construction throw this generic
                // exception, even though no value from it is used.
                _paramObject = Params.Deserialize<ClientServer_DeviceOfflineProcessingRuleParams>();
            }
            catch
            {
                throw new Exception("Failed to deserialize params");
            }
        }

        protected string ConstructDagId()
        {
            // For Id 8 this gives device_offline_processing__rule_8.
            return $"device_offline_processing__rule_{Id}";
        }

        public override void OnRuleCreated()
        {
            Service.ClientServer_AirflowService.CreateRule(DeviceOfflineProcessingRuleTemplate, ConstructDagId(), GetValuesToReplaceForPlacement());
        }

        public override void OnRuleUpdated()
        {
            // The id is rebuilt from Id on each call, so the DAG created earlier is reached only
            // if Id has not changed.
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
                {"DagDescription", "Device Offline Processing Rule" }
            };
        }

        class ClientServer_DeviceOfflineProcessingRuleParams
        {
        }
    }
}
