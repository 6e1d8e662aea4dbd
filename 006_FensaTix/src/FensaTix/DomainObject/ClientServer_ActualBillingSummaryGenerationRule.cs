/*
 * Registers a job in ClientServer_AirflowService from the actual billing summary template when the
 * rule is created, under an id built from the rule id. Only creation is overridden here, so
 * updates and deletions run whatever ClientServer_Rule provides.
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
    public class ClientServer_ActualBillingSummaryGenerationRule: ClientServer_Rule
    {
        /// <summary>
        /// No properties are declared, so Params contributes no values; construction fails with a
        /// fixed message if deserialization throws.
        /// </summary>
        private class ClientServer_ActualBillingSummaryGenerationRuleParams{
        }
        private readonly ClientServer_ActualBillingSummaryGenerationRuleParams _paramObject;
        protected string BillingSummaryGenerationRuleTemplate {get;set;} = "actual_billing_summary_generation_rule_template";

        public ClientServer_ActualBillingSummaryGenerationRule(Rules ruleEntity) : base(ruleEntity){
            try{
                _paramObject = Params.Deserialize<ClientServer_ActualBillingSummaryGenerationRuleParams>();
            }catch(Exception){
                throw new Exception("Failed to deserialize params");
            }
        }

        /// <summary>
        /// For example rule 12 gives actual_billing_summary_generation__rule_12; the same id is
        /// also written into the template values.
        /// </summary>
        protected string ConstructDagId(){
            return $"actual_billing_summary_generation__rule_{this.Id}";
        }

        public override void OnRuleCreated(){
            ClientServer_AirflowService.CreateRule(
                BillingSummaryGenerationRuleTemplate,
                ConstructDagId(),
                GetValuesToReplaceForPlacement()
            );
        }

        /// <summary>
        /// Template values: the job id and a fixed description of the job.
        /// </summary>
        protected Dictionary<string, string> GetValuesToReplaceForPlacement(){
            return new Dictionary<string, string>
            { 
                {"DagId",ConstructDagId()},
                {"DagDescription","Generate Actual Billing Summary"},
            };
        }
    }
}
