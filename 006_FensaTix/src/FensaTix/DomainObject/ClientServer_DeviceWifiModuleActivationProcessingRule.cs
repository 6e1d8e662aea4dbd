/*
 * Mirrors one stored rule as a workflow in the Airflow service, using the module activation
 * template: the create hook builds the workflow, the update hook passes IsActive to turn it on or
 * off, and the delete hook removes it.
 */
using FensaTix.Utility;
using System;
using System.Collections.Generic;

namespace FensaTix.DomainObject
{
    public class ClientServer_DeviceWifiModuleActivationProcessingRule : ClientServer_Rule
    {
        private readonly ClientServer_DeviceWifiModuleActivationProcessingRuleParams _paramObject = default;

        protected string DeviceWifiModuleActivationProcessingRuleTemplate { get; set; } = "device_wifi_module_activation_processing_rule_template";

        public ClientServer_DeviceWifiModuleActivationProcessingRule(DataManagerAPI.Databases.RetailCamControlPanel.Rules ruleEntity) : base(ruleEntity)
        {
            // Whatever the deserializer throws, callers see only a generic exception carrying this
            // message, and the rule is not constructed.
            try
            {
                _paramObject = Params.Deserialize<ClientServer_DeviceWifiModuleActivationProcessingRuleParams>();
            }
            catch
            {
                throw new Exception("Failed to deserialize params");
            }
        }

        #region Main Methods

        protected string ConstructDagId()
        {
            // For Id 7 this yields device_wifi_module_activation_processing__rule_7; since create,
            // update and delete all call it, the three target one workflow.
            return $"device_wifi_module_activation_processing__rule_{Id}";
        }
        #endregion

        #region Rule Process

        public override void OnRuleCreated()
        {
            Service.ClientServer_AirflowService.CreateRule(DeviceWifiModuleActivationProcessingRuleTemplate, ConstructDagId(), GetValuesToReplaceForPlacement());
        }

        public override void OnRuleUpdated()
        {
            // Only the active flag is sent on update, so placeholder values set at creation are
            // not refreshed here.
            Service.ClientServer_AirflowService.SetActiveRule(ConstructDagId(), IsActive);
        }

        public override void OnRuleDeleted()
        {
            Service.ClientServer_AirflowService.DeleteRule(ConstructDagId());
        }

        protected Dictionary<string, string> GetValuesToReplaceForPlacement()
        {
            return new Dictionary<string, string>
            {
                { "DagId", ConstructDagId() },
                { "DagDescription", "Device Wifi Module Activation Processing Rule" }
            };
        }

        #endregion

        private class ClientServer_DeviceWifiModuleActivationProcessingRuleParams
        {
        }
    }
}
