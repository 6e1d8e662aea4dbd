/*
 * Builds a washroom usage breached rule as a ThingsBoard rule chain named after the rule id. On
 * creation it first makes an empty chain to obtain its UUID. It then fills a JSON template with
 * the area ids, threshold, system and app alert settings, and the Config and Message module
 * endpoints read from system settings. Deletion removes the chain by the same name.
 */
using DataManagerAPI.Databases.RetailCamControlPanel;
using FensaTix.Repository;
using FensaTix.Repository.RetailCamControlPanel;
using FensaTix.Utility;
using FensaTix.ValueObject;
using System;
using System.Collections.Generic;
using System.Linq;


namespace FensaTix.DomainObject
{
    #region Washroom Usage Breached Rules
    class ClientServer_WashroomUsageBreachedRule : ClientServer_Rule
    {
        #region Constructor
        protected string WashroomUsageBreachedRuleTemplate { get; set; } = "washroom_usage_breached_rule_template.json";
        private readonly ClientServer_WashroomUsageBreachedRuleParams _paramObject;
        /// <summary>
        /// Reads the "ConfigModule" system setting each time, through a new repository, and appends
        /// the request path. If the setting value is null, string concatenation leaves only the
        /// path.
        /// </summary>
        internal static string GetConfigModuleUrl()
        {
            RCCP_SystemSettingRepository systemSettingRepository = new RCCP_SystemSettingRepository();
            string configModule = systemSettingRepository.GetSettingValue("ConfigModule") + "/api/ConfigurationRequest";

            return configModule;
        }
        /// <summary>
        /// Same as the config lookup, but for the "MessageModule" setting and the message path.
        /// </summary>
        internal static string GetMessageModuleUrl()
        {
            RCCP_SystemSettingRepository systemSettingRepository = new RCCP_SystemSettingRepository();
            string messageModule = systemSettingRepository.GetSettingValue("MessageModule") + "/api/Message";

            return messageModule;
        }

        /// <summary>
        /// A deserialization failure is reported only as "Failed to deserialize params", with no
        /// cause kept.
        /// </summary>
        public ClientServer_WashroomUsageBreachedRule(Rules ruleEntity) : base(ruleEntity)
        {
            try
            {
                _paramObject = Params.Deserialize<ClientServer_WashroomUsageBreachedRuleParams>();
            }
            catch
            {
                throw new Exception("Failed to deserialize params");
            }
        }
        #endregion

        #region Params collector
        private class ClientServer_WashroomUsageBreachedRuleParams
        {
            public List<long> AreaId { get; set; }
            public int FC05_Threshold { get; set; }

            public bool SystemIsActive { get; set; }
            public string SystemTemplate { get; set; }
            public List<string> SystemRecipients { get; set; }

            public bool AppIsActive { get; set; }
            public string AppTemplate { get; set; }
            public List<string> AppRecipients { get; set; }
        }
        #endregion

        #region Overrided functions
        /// <summary>
        /// The name must match the one used in CreateRuleChain, or the chain is not found.
        /// </summary>
        public override void OnRuleDeleted()
        {
            ClientServer_ThingsboardService.DeleteRule("washroom_usage_breached_rule_" + Id);
        }
        public override void OnRuleCreated()
        {
            // call to thingsboard service to create new rule
            ClientServer_ThingsboardService.CreateRule(WashroomUsageBreachedRuleTemplate, GetValuesToReplaceForPlacement());
        }

        /// <summary>
        /// This creates a real rule chain in ThingsBoard as a side effect, so each call adds a
        /// chain and the UUID is taken from that result. Booleans are lowercased to "true" or
        /// "false". Recipient lists become quoted arrays: null gives "[]", ["a","b"] gives
        /// "['a','b']", and an empty list gives "['']".
        /// </summary>
        protected Dictionary<string, string> GetValuesToReplaceForPlacement()
        {
            ThingsboardRepository tbRepo = new ThingsboardRepository();
            var result = tbRepo.CreateRuleChain("washroom_usage_breached_rule_" + Id);
            return new Dictionary<string, string>
            {
                { "UUID", result.id.id },
                { "AreaId", "[" + string.Join(",", _paramObject.AreaId) + "]" },
                { "FC05_Threshold", _paramObject.FC05_Threshold.ToString() },
                { "SystemIsActive", _paramObject.SystemIsActive.ToString().ToLower() },
                { "SystemTemplate", _paramObject.SystemTemplate },
                { "SystemRecipients", _paramObject.SystemRecipients == null ? "[]" : "['" + string.Join("','", _paramObject.SystemRecipients) + "']" },
                { "AppIsActive", _paramObject.AppIsActive.ToString().ToLower() },
                { "AppTemplate", _paramObject.AppTemplate },
                { "AppRecipients", _paramObject.AppRecipients == null ? "[]" : "['" + string.Join("','", _paramObject.AppRecipients) + "']" },
                { "ConfigModule", GetConfigModuleUrl() },
                { "MessageModule", GetMessageModuleUrl() },
                { "DataManUrl", TORTELIOUtility.GetProjectURL(4) },
            };
        }
        #endregion
    }
    #endregion
}
