using System;
using System.Collections.Generic;
using System.IO;
using FensaTix.Repository;
using FensaTix.Utility;
using HelperUtility = DataManagerAPI.Helpers.Utility;

namespace FensaTix.DomainObject
{
    /// <summary>
    /// The ThingsBoard rule chains of the rules: the nodes of a chain come from the rule's template (rule chain metadata
    /// JSON with &lt;Name&gt; placeholders, &lt;UUID&gt; naming the chain).
    /// </summary>
    public static class ClientServer_ThingsboardService
    {
        /// <summary>
        /// Saves the template, its placeholders filled, as the nodes and connections of the chain it names.
        /// </summary>
        public static void CreateRule(string template, Dictionary<string, string> valuesToReplace)
        {
            string templateText = File.ReadAllText(HelperUtility.RuleTemplatePath() + template);
            new ThingsboardRepository().SaveRuleChainMetadata(TORTELIOUtility.ReplaceStringWithValue(templateText, valuesToReplace, "<", ">"));
        }

        /// <summary>
        /// Deletes the rule chain of that name.
        /// </summary>
        public static void DeleteRule(string ruleChainName)
        {
            var repository = new ThingsboardRepository();
            ThingsboardRuleChain ruleChain = repository.GetRuleChainByName(ruleChainName);
            if (ruleChain == null)
            {
                throw new Exception($"Rule chain {ruleChainName} not found");
            }
            repository.DeleteRuleChain(ruleChain.id.id);
        }
    }
}
