/*
 * Represents a stored rule entity as a param-apply-failed processing DAG in the airflow service.
 * Creation passes the template name held by the _evaluation property, an Id-based DAG id and a
 * two-entry map. Update passes only IsActive, and deletion passes only the id. Params is
 * deserialized into an empty class, so its content never reaches the map.
 */
using FensaTix.Utility;
using System;
using System.Collections.Generic;

namespace FensaTix.DomainObject
{
    public class ClientServer_DeviceParamApplyFailedProcessingRule : ClientServer_Rule
    {
        private readonly ClientServer_DeviceParamApplyFailedProcessingRuleParams _paramObject;
        /// <summary>
        /// This property, despite its suffix, is the only template name sent on creation.
        /// </summary>
        protected string DeviceParamApplyFailedProcessingRuleTemplate_evaluation { get; set; } = "device_param_apply_failed_processing_rule_template";

        public ClientServer_DeviceParamApplyFailedProcessingRule(DataManagerAPI.Databases.RetailCamControlPanel.Rules ruleEntity) : base(ruleEntity)
        {
            try
            {
                _paramObject = Params.Deserialize<ClientServer_DeviceParamApplyFailedProcessingRuleParams>();
            }
            catch
            {
                // The thrown exception carries only this message and not the original failure.
                throw new Exception("Failed to deserialize params");
            }
        }

        protected string ConstructDagId()
        {
            // Id 12 produces device_param_apply_failed_processing__rule_12.
            return $"device_param_apply_failed_processing__rule_{Id}";
        }

        public override void OnRuleCreated()
        {
            Service.ClientServer_AirflowService.CreateRule(DeviceParamApplyFailedProcessingRuleTemplate_evaluation, ConstructDagId(), GetValuesToReplaceForPlacement());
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
                {"DagDescription", "Add tag param apply failed device" }
            };
        }

        class ClientServer_DeviceParamApplyFailedProcessingRuleParams
        {
        }
    }
}
