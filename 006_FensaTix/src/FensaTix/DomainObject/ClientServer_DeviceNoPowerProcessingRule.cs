/*
 * Maps a stored rule entity to a no-power processing DAG in the airflow service. Creation sends a
 * template name, an Id-based DAG id and a two-entry placeholder map. Update sends only the active
 * flag, and deletion sends only the id. The params class has no members, so nothing from Params
 * reaches the map.
 */
using FensaTix.Utility;
using System;
using System.Collections.Generic;

namespace FensaTix.DomainObject
{
    public class ClientServer_DeviceNoPowerProcessingRule : ClientServer_Rule
    {
        private readonly ClientServer_DeviceNoPowerProcessingRuleParams _paramObject;
        protected string DeviceNoPowerProcessingRuleTemplate { get; set; } = "device_no_power_processing_rule_template";

        public ClientServer_DeviceNoPowerProcessingRule(DataManagerAPI.Databases.RetailCamControlPanel.Rules ruleEntity) : base(ruleEntity)
        {
            try
            {
                // Deserialization still runs even though the params class is empty, so Params that
                // cannot be deserialized make construction throw.
                _paramObject = Params.Deserialize<ClientServer_DeviceNoPowerProcessingRuleParams>();
            }
            catch
            {
                throw new Exception("Failed to deserialize params");
            }
        }

        protected string ConstructDagId()
        {
            // Id 9 gives device_no_power_processing__rule_9.
            return $"device_no_power_processing__rule_{Id}";
        }

        public override void OnRuleCreated()
        {
            Service.ClientServer_AirflowService.CreateRule(DeviceNoPowerProcessingRuleTemplate, ConstructDagId(), GetValuesToReplaceForPlacement());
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
            // The collection initializer calls Add, so repeating a key here would throw
            // ArgumentException at run time.
            return new Dictionary<string, string>()
            {
                {"DagId", ConstructDagId() },
                {"DagDescription", "Device No Power Processing Rule" }
            };
        }

        class ClientServer_DeviceNoPowerProcessingRuleParams
        {
        }
    }
}
