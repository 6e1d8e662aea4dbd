/*
 * Connects a stored rule entity to a low-storage processing DAG held by the airflow service.
 * Params are deserialized once in the constructor into two optional thresholds. Creation hands
 * over the template name, an Id-based DAG id and a map with those thresholds. Update hands over
 * only the active flag, and deletion hands over only the id. All three hooks derive the id from Id
 * alone.
 */
using FensaTix.Utility;
using System;
using System.Collections.Generic;

namespace FensaTix.DomainObject
{
    public class ClientServer_DeviceLowStorageProcessingRule : ClientServer_Rule
    {
        private readonly ClientServer_DeviceLowStorageProcessingRuleParams _paramObject;
        protected string DeviceLowStorageProcessingRuleTemplate { get; set; } = "device_low_storage_processing_rule_template";

        public ClientServer_DeviceLowStorageProcessingRule(DataManagerAPI.Databases.RetailCamControlPanel.Rules ruleEntity) : base(ruleEntity)
        {
            try
            {
                _paramObject = Params.Deserialize<ClientServer_DeviceLowStorageProcessingRuleParams>();
            }
            catch
            {
                // Wrapping discards the original exception, so the cause of a bad Params value is
                // not carried to the caller.
                throw new Exception("Failed to deserialize params");
            }
        }

        protected string ConstructDagId()
        {
            // Id 42 produces device_low_storage_processing__rule_42.
            return $"device_low_storage_processing__rule_{Id}";
        }

        public override void OnRuleCreated()
        {
            Service.ClientServer_AirflowService.CreateRule(DeviceLowStorageProcessingRuleTemplate, ConstructDagId(), GetValuesToReplaceForPlacement());
        }

        public override void OnRuleUpdated()
        {
            // Threshold edits are not resent here, and only the active state reaches the DAG.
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
                {"DagDescription", "Device Low Storage Processing Rule" },
                {"ruleTagThresholdValueCount", _paramObject.TagThresholdValue.ToString() },
                {"ruleUnTagThresholdValueCount", _paramObject.UnTagThresholdValue.ToString() }
            };
        }

        class ClientServer_DeviceLowStorageProcessingRuleParams
        {
            public double? TagThresholdValue { get; set; }
            public double? UnTagThresholdValue { get; set; }
        }
    }
}
