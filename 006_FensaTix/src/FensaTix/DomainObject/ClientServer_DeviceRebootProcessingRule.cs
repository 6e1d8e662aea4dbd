/*
 * Expresses a stored rule entity as a device-reboot processing DAG in the airflow service. The
 * constructor deserializes Params into one optional threshold. Creation sends the template name,
 * an Id-based DAG id and a map with that threshold. Update sends only the active flag, and
 * deletion sends only the id, so a threshold changed after creation is not pushed by these hooks.
 */
using FensaTix.Utility;
using System;
using System.Collections.Generic;

namespace FensaTix.DomainObject
{
    public class ClientServer_DeviceRebootProcessingRule : ClientServer_Rule
    {
        private readonly ClientServer_DeviceRebootProcessingRuleParams _paramObject;
        protected string DeviceRebootProcessingRuleTemplate { get; set; } = "device_reboot_processing_rule_template";

        public ClientServer_DeviceRebootProcessingRule(DataManagerAPI.Databases.RetailCamControlPanel.Rules ruleEntity) : base(ruleEntity)
        {
            try
            {
                _paramObject = Params.Deserialize<ClientServer_DeviceRebootProcessingRuleParams>();
            }
            catch
            {
                // The original exception is not kept, and callers get only this message.
                throw new Exception("Failed to deserialize params");
            }
        }

        protected string ConstructDagId()
        {
            // Id 21 gives device_reboot_processing__rule_21.
            return $"device_reboot_processing__rule_{Id}";
        }

        public override void OnRuleCreated()
        {
            Service.ClientServer_AirflowService.CreateRule(DeviceRebootProcessingRuleTemplate, ConstructDagId(), GetValuesToReplaceForPlacement());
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
                {"DagDescription", "Device Reboot Processing Rule" },
                {"ThresholdValue", _paramObject.ThresholdValue.ToString() }
            };
        }

        class ClientServer_DeviceRebootProcessingRuleParams
        {
            public double? ThresholdValue { get; set; }
        }
    }
}
