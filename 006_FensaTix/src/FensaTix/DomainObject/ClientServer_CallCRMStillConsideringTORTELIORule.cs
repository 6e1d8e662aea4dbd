/*
 * Ties a stored rule to an Airflow DAG generated from a template. The constructor parses Params
 * into an empty nested params type and fails with a generic exception if it cannot. Creating the
 * rule sends the template name, the DAG id and the placement values. Updating only switches the
 * DAG active or inactive from IsActive, and deleting removes it. All three steps find the DAG
 * through ConstructDagId.
 */
using System;
using System.Collections.Generic;
using FensaTix.Service;
using FensaTix.Utility;

namespace FensaTix.DomainObject
{
    class ClientServer_CallCRMStillConsideringTORTELIORule : ClientServer_Rule
    {
        private readonly ClientServer_CallStillConsideringTORTELIORuleParams _paramObject;

        protected string CallCRMStillConsideringTORTELIORuleTemplate { get; set; } = "call_crm_still_considering_tortelio_rule_template";

        public ClientServer_CallCRMStillConsideringTORTELIORule(
            DataManagerAPI.Databases.RetailCamControlPanel.Rules ruleEntity)
            : base(ruleEntity)
        {
            try
            {
                _paramObject = Params.Deserialize<ClientServer_CallStillConsideringTORTELIORuleParams>();
            }
            catch
            {
                // The original exception is dropped; only this message reaches the caller.
                throw new Exception("Failed to deserialize params");
            }
        }

        /// <summary>
        /// Create, update and delete all find the job through this id, so its format must stay
        /// fixed. Otherwise update and delete would miss jobs made earlier. With Id 7 it gives
        /// "call_crm_still_considering_tortelio__rule_7".
        /// </summary>
        protected string ConstructDagId()
        {
            return string.Format("{0}__rule_{1}", "call_crm_still_considering_tortelio", Id);
        }

        public override void OnRuleCreated()
        { 
            ClientServer_AirflowService.CreateRule(
                CallCRMStillConsideringTORTELIORuleTemplate, ConstructDagId(), GetValuesToReplaceForPlacement());
        }

        public override void OnRuleUpdated()
        {
            // Only the id and IsActive are passed, so edits to other rule fields do not reach a
            // DAG that already exists.
            ClientServer_AirflowService.SetActiveRule(ConstructDagId(), IsActive);
        }

        public override void OnRuleDeleted()
        {
            ClientServer_AirflowService.DeleteRule(ConstructDagId());
        }

        protected Dictionary<string, string> GetValuesToReplaceForPlacement()
        {
            // DagId repeats ConstructDagId, so the id placed in the template matches the one later
            // used for update and delete.
            var replaceValues = new Dictionary<string, string>
            {
                { "DagId", ConstructDagId() },
                { "DagDescription", "Call Still Considering TORTELIO Rule" }
            };

            return replaceValues;
        }

        private class ClientServer_CallStillConsideringTORTELIORuleParams
        {
            public ClientServer_CallStillConsideringTORTELIORuleParams()
            {

            }
        }
    }
}
