/*
 * Links one stored rule to a job in ClientServer_AirflowService. Creation registers the job from
 * the trial tag/untag template under an id derived from the rule id, an update forwards only the
 * IsActive flag, and deletion removes the job by that same id.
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
    class ClientServer_ActiveTrialTagUntagRule: ClientServer_Rule
    {
        /// <summary>
        /// Empty, so the deserialized object carries no settings; the constructor still fails with
        /// a fixed message if Params cannot be deserialized.
        /// </summary>
        private class ClientServer_ActiveTrialTagUntagRuleParams{
        }
        private readonly ClientServer_ActiveTrialTagUntagRuleParams _paramObject;
        protected string ActiveTrialTagUntagRuleTemplate {get;set;} = "active_trial_tag_untag_rule_template";

        public ClientServer_ActiveTrialTagUntagRule(Rules ruleEntity) : base(ruleEntity){
            try{
                _paramObject = Params.Deserialize<ClientServer_ActiveTrialTagUntagRuleParams>();
            }catch(Exception){
                throw new Exception("Failed to deserialize params");
            }
        }

        /// <summary>
        /// The id must come out the same on every call for a given rule, because create, update and
        /// delete find the job only by it; for example rule 3 gives active_trial_tag_untag__rule_3.
        /// </summary>
        protected string ConstructDagId(){
            return $"active_trial_tag_untag__rule_{this.Id}";
        }

        public override void OnRuleCreated(){
            ClientServer_AirflowService.CreateRule(
                ActiveTrialTagUntagRuleTemplate,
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
        /// Template values: the job id and a fixed description.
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
