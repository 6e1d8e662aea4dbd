/*
 * Links one stored rule to a job in ClientServer_AirflowService. Creation registers the job from a
 * fixed template name under an id built from the rule id, an update only forwards the IsActive
 * flag, and deletion removes the job by that same id.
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
    class ClientServer_ActiveLeadsTagRule: ClientServer_Rule
    {
        /// <summary>
        /// Declares no properties, so nothing from Params is kept; the constructor's
        /// deserialization only has to succeed.
        /// </summary>
        private class ClientServer_ActiveLeadsTagRuleParams{
        }
        private readonly ClientServer_ActiveLeadsTagRuleParams _paramObject;
        protected string ActiveLeadsTagRuleTemplate {get;set;} = "active_leads_tag_rule_template";

        public ClientServer_ActiveLeadsTagRule(Rules ruleEntity) : base(ruleEntity){
            try{
                _paramObject = Params.Deserialize<ClientServer_ActiveLeadsTagRuleParams>();
            }catch(Exception){
                throw new Exception("Failed to deserialize params");
            }
        }

        /// <summary>
        /// All three lifecycle hooks must derive the same id; for example rule 7 gives
        /// active_leads_tag__rule_7, with a double underscore. Changing the format would make
        /// update and delete target ids that creation never registered.
        /// </summary>
        protected string ConstructDagId(){
            return $"active_leads_tag__rule_{this.Id}";
        }

        public override void OnRuleCreated(){
            ClientServer_AirflowService.CreateRule(
                ActiveLeadsTagRuleTemplate,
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
        /// Values the template is filled with: the job id and a fixed description.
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
