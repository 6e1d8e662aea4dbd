/*
 * Builds a per-company device-offline alert DAG in the airflow service from a stored rule entity.
 * The constructor deserializes Params into a template name and a recipient list. Creation sends
 * the template name, a DAG id built from both CompanyId and Id, and a map with the company id,
 * template name and comma-joined recipients. Update forwards only the active flag, and deletion
 * forwards only the id.
 */
using FensaTix.Utility;
using System;
using System.Collections.Generic;

namespace FensaTix.DomainObject
{
    public class ClientServer_DeviceOfflineAlertRule : ClientServer_Rule
    {
        private readonly ClientServer_DeviceOfflineAlertRuleParams _paramObject;
        protected string DeviceOfflineAlertRuleTemplate { get; set; } = "device_offline_alert_rule_template";

        public ClientServer_DeviceOfflineAlertRule(DataManagerAPI.Databases.RetailCamControlPanel.Rules ruleEntity) : base(ruleEntity)
        {
            try
            {
                _paramObject = Params.Deserialize<ClientServer_DeviceOfflineAlertRuleParams>();
            }
            catch
            {
                throw new Exception("Failed to deserialize params");
            }
        }

        protected string ConstructDagId()
        {
            // CompanyId 3 and Id 17 give device_offline_alert__company_3__rule_17, so changing
            // either value makes later update and delete calls address a different id.
            return $"device_offline_alert__company_{CompanyId}__rule_{Id}";
        }

        public override void OnRuleCreated()
        {
            Service.ClientServer_AirflowService.CreateRule(DeviceOfflineAlertRuleTemplate, ConstructDagId(), GetValuesToReplaceForPlacement());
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
                {"DagDescription", "Device Offline Alert Rule" },
                {"CompanyId", CompanyId.ToString() },
                {"TemplateName", _paramObject.TemplateName },
                {"Recipients", String.Join(",", _paramObject.Recipients) }
            };
        }

        class ClientServer_DeviceOfflineAlertRuleParams
        {
            public string TemplateName { get; set; }
            public IEnumerable<string> Recipients { get; set; }
        }
    }
}
