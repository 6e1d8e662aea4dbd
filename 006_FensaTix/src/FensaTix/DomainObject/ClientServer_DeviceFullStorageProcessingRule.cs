/*
 * Turns a stored rule entity into a full-storage processing DAG that is managed through the
 * airflow service. The constructor deserializes the rule's Params into two optional thresholds.
 * Creation sends the template name, an Id-based DAG id and a placeholder map that carries both
 * thresholds. Update sends only the active flag, and deletion sends only the id. Every hook
 * rebuilds the id from Id, so all three reach the same DAG only while Id stays the same.
 */
using FensaTix.Utility;
using System;
using System.Collections.Generic;

namespace FensaTix.DomainObject
{
    public class ClientServer_DeviceFullStorageProcessingRule : ClientServer_Rule
    {
        private readonly ClientServer_DeviceFullStorageProcessingRuleParams _paramObject;
        protected string DeviceFullStorageProcessingRuleTemplate { get; set; } = "device_full_storage_processing_rule_template";

        public ClientServer_DeviceFullStorageProcessingRule(DataManagerAPI.Databases.RetailCamControlPanel.Rules ruleEntity) : base(ruleEntity)
        {
            try
            {
                // Any failure here is rethrown as a plain Exception with only this message, so the
                // original exception is not attached as the inner exception.
                _paramObject = Params.Deserialize<ClientServer_DeviceFullStorageProcessingRuleParams>();
            }
            catch
            {
                throw new Exception("Failed to deserialize params");
            }
        }

        protected string ConstructDagId()
        {
            // For Id 17 this gives device_full_storage_processing__rule_17.
            return $"device_full_storage_processing__rule_{Id}";
        }

        public override void OnRuleCreated()
        {
            Service.ClientServer_AirflowService.CreateRule(DeviceFullStorageProcessingRuleTemplate, ConstructDagId(), GetValuesToReplaceForPlacement());
        }

        public override void OnRuleUpdated()
        {
            // Only IsActive is forwarded, so thresholds changed after creation are not sent to the
            // DAG.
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
                {"DagDescription", "Device Full Storage Processing Rule" },
                {"ruleTagThresholdValueCount", _paramObject.TagThresholdValue.ToString() },
                {"ruleUnTagThresholdValueCount", _paramObject.UnTagThresholdValue.ToString() }
            };
        }

        class ClientServer_DeviceFullStorageProcessingRuleParams
        {
            public double? TagThresholdValue { get; set; }
            public double? UnTagThresholdValue { get; set; }
        }
    }
}
