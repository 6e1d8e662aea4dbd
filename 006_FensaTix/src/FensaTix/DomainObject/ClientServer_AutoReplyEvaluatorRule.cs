/*
 * Wraps a stored rule entity as an auto-reply evaluator rule whose only overridden lifecycle step
 * is creation. The constructor parses Params into an empty nested params type and fails with a
 * generic exception if it cannot. On creation, a Thingsboard rule chain is requested first, named
 * from the rule Id. Its id then fills the "UUID" value sent with the JSON template name to
 * ClientServer_ThingsboardService.CreateRule.
 */
using FensaTix.Repository;
using FensaTix.Service;
using FensaTix.Utility;
using System;
using System.Collections.Generic;

namespace FensaTix.DomainObject
{
    public class ClientServer_AutoReplyEvaluatorRule : ClientServer_Rule
    {
        private readonly ClientServer_AutoReplyEvaluatorRuleParams _paramObject;

        protected string AutoReplyEvaluatorRuleTemplate { get; set; } = "auto_reply_evaluator_template.json";

        public ClientServer_AutoReplyEvaluatorRule(
            DataManagerAPI.Databases.RetailCamControlPanel.Rules ruleEntity)
            : base(ruleEntity)
        {
            try
            {
                _paramObject = Params.Deserialize<ClientServer_AutoReplyEvaluatorRuleParams>();
            }
            catch
            {
                // The caught exception is dropped, so callers see only this message and lose the
                // parse error's detail.
                throw new Exception("Failed to deserialize params");
            }
        }

        public override void OnRuleCreated()
        {
            ClientServer_ThingsboardService.CreateRule(AutoReplyEvaluatorRuleTemplate, GetValuesToReplaceForPlacement());
        }

        protected Dictionary<string, string> GetValuesToReplaceForPlacement()
        {
            var r = new ThingsboardRepository();
            // With Id 7 the chain is named "auto_reply_evaluator_rule_7"; it must exist before
            // CreateRule runs because its id goes into the replace values.
            var ruleChain = r.CreateRuleChain("auto_reply_evaluator_rule_" + Id);

            var replaceValues = new Dictionary<string, string>
            {
                { "UUID", ruleChain.id.id },
            };

            return replaceValues;
        }


        private class ClientServer_AutoReplyEvaluatorRuleParams
        {
            public ClientServer_AutoReplyEvaluatorRuleParams()
            { 

            }
        }
    }
}
