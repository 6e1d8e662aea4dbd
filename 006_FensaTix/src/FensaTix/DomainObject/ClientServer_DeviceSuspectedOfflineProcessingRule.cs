/*
 * Binds a stored rule entity to a suspected-offline processing DAG in the airflow service.
 * Creation sends the template name held by DeviceHourlyHeartbeatCountProcessingRuleTemplate, an
 * Id-based DAG id and a two-entry map. Update sends only the active flag, and deletion sends only
 * the id. The params class is empty, so Params is deserialized only as a check at construction.
 */
using FensaTix.Utility;
using System;
using System.Collections.Generic;

namespace FensaTix.DomainObject
{
    public class ClientServer_DeviceSuspectedOfflineProcessingRule : ClientServer_Rule
    {
        private readonly ClientServer_DeviceSuspectedOfflineProcessingRuleParams _paramObject;
        /// <summary>
        /// The value stored here, not the property name, selects the template used on creation.
        /// </summary>
        protected string DeviceHourlyHeartbeatCountProcessingRuleTemplate { get; set; } = "device_suspected_offline_processing_rule_template";

        public ClientServer_DeviceSuspectedOfflineProcessingRule(DataManagerAPI.Databases.RetailCamControlPanel.Rules ruleEntity) : base(ruleEntity)
        {
            try
            {
                _paramObject = Params.Deserialize<ClientServer_DeviceSuspectedOfflineProcessingRuleParams>();
            }
            catch
            {
                // A deserialization failure becomes this generic Exception without its cause.
                throw new Exception("Failed to deserialize params");
            }
        }

        protected string ConstructDagId()
        {
            // Id 6 produces device_suspected_offline_processing__rule_6.
            return $"device_suspected_offline_processing__rule_{Id}";
        }

        public override void OnRuleCreated()
        {
            Service.ClientServer_AirflowService.CreateRule(DeviceHourlyHeartbeatCountProcessingRuleTemplate, ConstructDagId(), GetValuesToReplaceForPlacement());
        }

        public override void OnRuleUpdated()
        {
            // The id is recomputed from Id, so it reaches the created DAG only while Id is
            // unchanged.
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
                {"DagDescription", "Device Suspected Offline Processing Rule" }
            };
        }

        class ClientServer_DeviceSuspectedOfflineProcessingRuleParams
        {
        }
    }
}
