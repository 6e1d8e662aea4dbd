/*
 * Ties a visitor-in-monitor alert rule to an Airflow DAG. The constructor turns the rule's JSON
 * Params into branch, template, hour, email and recipient settings. Create, update and delete
 * events then each address the same DAG id, built from the company and rule ids. On creation, the
 * settings are flattened into string placeholders for the named DAG template.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataManagerAPI.Databases.RetailCamControlPanel;
using FensaTix.Repository.RetailCamControlPanel;
using FensaTix.Service;
using FensaTix.Utility;

namespace FensaTix.DomainObject
{
    public class ClientServer_VisitorInMonitorRule : ClientServer_Rule
    {
        #region Constructor
        protected string VisitorInMonitorRuleTemplate { get; set; } = "visitor_in_monitor_alert_template";

        private readonly ClientServer_VisitorInMonitorRuleParams _paramObject;

        /// <summary>
        /// Any deserialization error is replaced by a plain message, so the original cause is not
        /// passed on.
        /// </summary>
        public ClientServer_VisitorInMonitorRule(Rules ruleEntity) : base(ruleEntity)
        {
            try
            {
                _paramObject = Params.Deserialize<ClientServer_VisitorInMonitorRuleParams>();
            }
            catch
            {
                throw new Exception("Failed to deserialize params");
            }
        }
        #endregion

        #region Common functions
        /// <summary>
        /// For example, CompanyId 7 and rule Id 12 give
        /// "visitor_in_monitor_alert__company_7__rule_12". Creation, activation and deletion all
        /// rely on this same string to find the DAG.
        /// </summary>
        protected string ConstructDagId()
        {
            return string.Format("{0}__company_{1}__rule_{2}", "visitor_in_monitor_alert", CompanyId, Id);
        }

        private class ClientServer_VisitorInMonitorRuleParams
        {
            public List<long> BranchIds { get; set; }
            public string TemplateName { get; set; }
            public int NumberOfHours { get; set; }
            public bool SendEmail { get; set; }
            public IEnumerable<string> Recipients { get; set; }
        }
        #endregion
        #region Overrided functions

        public override void OnRuleCreated()
        {
            // call to airflow service to create new rule
            ClientServer_AirflowService.CreateRule(VisitorInMonitorRuleTemplate, ConstructDagId(), GetValuesToReplaceForPlacement());

        }

        public override void OnRuleUpdated()
        {
            // Only the active flag is sent on update. Changed params are not pushed to the DAG
            // here.
            ClientServer_AirflowService.SetActiveRule(ConstructDagId(), IsActive);
        }

        public override void OnRuleDeleted()
        {
            ClientServer_AirflowService.DeleteRule(ConstructDagId());
        }

        /// <summary>
        /// BranchIds [1, 2] become "[1,2]", while Recipients are comma-joined with no brackets.
        /// SendEmail becomes "True" or "False" through bool.ToString. string.Join throws on a null
        /// list, so BranchIds and Recipients must be present in Params.
        /// </summary>
        protected Dictionary<string, string> GetValuesToReplaceForPlacement()
        {
            return new Dictionary<string, string>
            {
                { "DagId", ConstructDagId() },
                { "DagDescription", "Visitor In Monitor Alert Rule" },
                { "CompanyId", CompanyId.ToString() },
                { "BranchIds", "[" + string.Join(",", _paramObject.BranchIds) + "]" },
                { "TemplateName", _paramObject.TemplateName },
                { "Recipients", string.Join(",", _paramObject.Recipients) },
                { "NumberOfHours", _paramObject.NumberOfHours.ToString()},
                { "SendEmail", _paramObject.SendEmail.ToString()},
            };
        }
        #endregion
    }
}
