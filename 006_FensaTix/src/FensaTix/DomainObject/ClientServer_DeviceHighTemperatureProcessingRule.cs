/*
 * Maps a stored rule entity onto a high-temperature processing DAG in the airflow service. The
 * constructor deserializes Params into a nested class whose two thresholds are non-nullable
 * doubles with initial values 48 and 0. Creation passes the template name, an Id-based DAG id and
 * a map carrying both thresholds. Update passes only IsActive, and deletion passes only the id.
 * ConstructDefaultParams overrides the base hook and returns a params instance that holds those
 * initial values.
 */
using FensaTix.Utility;
using System;
using System.Collections.Generic;

namespace FensaTix.DomainObject
{
    public class ClientServer_DeviceHighTemperatureProcessingRule : ClientServer_Rule
    {
        private readonly ClientServer_DeviceHighTemperatureProcessingRuleParams _paramObject;
        protected string DeviceHighTemperatureProcessingRuleTemplate { get; set; } = "device_high_temperature_processing_rule_template";

        public ClientServer_DeviceHighTemperatureProcessingRule(DataManagerAPI.Databases.RetailCamControlPanel.Rules ruleEntity) : base(ruleEntity)
        {
            try
            {
                _paramObject = Params.Deserialize<ClientServer_DeviceHighTemperatureProcessingRuleParams>();
            }
            catch
            {
                // The original deserialization exception is dropped, so callers see only this
                // message.
                throw new Exception("Failed to deserialize params");
            }
        }

        protected override object ConstructDefaultParams()
        {
            return new ClientServer_DeviceHighTemperatureProcessingRuleParams();
        }

        protected string ConstructDagId()
        {
            // Id 5 yields device_high_temperature_processing__rule_5, and update and delete
            // rebuild the same string.
            return $"device_high_temperature_processing__rule_{Id}";
        }

        public override void OnRuleCreated()
        {
            Service.ClientServer_AirflowService.CreateRule(DeviceHighTemperatureProcessingRuleTemplate, ConstructDagId(), GetValuesToReplaceForPlacement());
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
                {"DagDescription", "Device High Temperature Processing Rule" },
                {"ruleTagThresholdValueCount", _paramObject.TagThresholdValue.ToString() },
                {"ruleUnTagThresholdValueCount", _paramObject.UnTagThresholdValue.ToString() }
            };
        }

        /// <summary>
        /// The property initializers run on construction, so a new instance starts at 48 and 0.
        /// </summary>
        class ClientServer_DeviceHighTemperatureProcessingRuleParams
        {
            public double TagThresholdValue { get; set; } = 48;
            public double UnTagThresholdValue { get; set; } = 0;
        }
    }
}
