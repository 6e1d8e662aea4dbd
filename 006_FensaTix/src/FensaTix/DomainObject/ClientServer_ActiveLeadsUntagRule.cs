/*
 * Links one stored rule to a job in ClientServer_AirflowService. Creation registers the job from
 * the untag template name under an id built from the rule id, an update only passes on IsActive,
 * and deletion removes the job by that same id.
 */
using System;
using System.Collections.Generic;
using DataManagerAPI.Databases.RetailCamControlPanel;
using FensaTix.Repository;
using FensaTix.Service;
using FensaTix.Utility;
using FensaTix.v3.Domain.Services;
using MySqlX.XDevAPI.Common;
using Newtonsoft.Json;

namespace FensaTix.DomainObject
{
    class ClientServer_ActiveLeadsUntagRule: ClientServer_Rule
    {
        /// <summary>
        /// Has no properties, so nothing from Params is used; the constructor only requires that
        /// Params deserializes.
        /// </summary>
        private class ClientServer_ActiveLeadsUntagRuleParams{
        }
        private readonly ClientServer_ActiveLeadsUntagRuleParams _paramObject;
        protected string ActiveLeadsUntagRuleTemplate {get;set;} = "active_leads_untag_rule_template";

        public ClientServer_ActiveLeadsUntagRule(Rules ruleEntity) : base(ruleEntity){
            try{
                _paramObject = Params.Deserialize<ClientServer_ActiveLeadsUntagRuleParams>();
            }catch(Exception){
                throw new Exception("Failed to deserialize params");
            }
        }

        /// <summary>
        /// Create, update and delete all rebuild this id, so its format must stay fixed; for
        /// example rule 7 gives active_leads_untag__rule_7.
        /// </summary>
        protected string ConstructDagId(){
            return $"active_leads_untag__rule_{this.Id}";
        }

        public override void OnRuleCreated(){
            ClientServer_AirflowService.CreateRule(
                ActiveLeadsUntagRuleTemplate,
                ConstructDagId(),
                GetValuesToReplaceForPlacement()
            );
        }

        public override void OnRuleUpdated(){
            ClientServer_AirflowService.SetActiveRule(ConstructDagId(),IsActive);
        }

        public override void OnRuleDeleted(){
            ClientServer_AirflowService.DeleteRule(ConstructDagId());
        }

        /// <summary>
        /// Template values: the job id from ConstructDagId and a fixed description string.
        /// </summary>
        protected Dictionary<string, string> GetValuesToReplaceForPlacement(){
            return new Dictionary<string, string>
            { 
                {"DagId",ConstructDagId()},
                {"DagDescription","Active Leads Tag Rule"},
            };
        }
    }
}
