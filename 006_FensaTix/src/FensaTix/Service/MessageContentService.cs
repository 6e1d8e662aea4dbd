using System.Collections.Generic;
using System.Linq;
using DataManagerAPI.Databases.RetailCamControlPanel;
using FensaTix.DomainObject;
using FensaTix.Repository;
using FensaTix.Utility;
using FensaTix.ValueObject;
using Newtonsoft.Json.Linq;

namespace FensaTix.Service
{
    /// <summary>
    /// The recipients and the text of the messages that rule actions send.
    /// </summary>
    public static class MessageContentService
    {
        /// <summary>
        /// The users that are not deleted among the given ones and the members of the given user groups, each once.
        /// </summary>
        public static List<Users> GetRecipientUsers(List<long> recipientIds, List<long> recipientGroups)
        {
            var userIds = new HashSet<long>(recipientIds ?? new List<long>());
            if (recipientGroups != null && recipientGroups.Count > 0)
            {
                userIds.UnionWith(new UserGroupLinksRepository().GetWhere(l => recipientGroups.Contains(l.ConfigurationUserGroupId)).Select(l => l.UserId));
            }
            List<long> ids = userIds.ToList();
            return new UsersRepository().GetWhere(u => ids.Contains(u.Id) && !u.IsDeleted).OrderBy(u => u.Id).ToList();
        }

        /// <summary>
        /// The template's text with its placeholders filled from the rule: &lt;RuleId&gt;, &lt;CompanyId&gt; and each of
        /// the rule's parameters by name.
        /// </summary>
        public static string ConstructMessageContent(MessageTemplate messageTemplate, ClientServer_Rule rule)
        {
            var values = new Dictionary<string, string>
            {
                { "RuleId", rule.Id.ToString() },
                { "CompanyId", rule.CompanyId.ToString() },
            };
            if (JToken.Parse(rule.Params) is JObject parameters)
            {
                foreach (JProperty parameter in parameters.Properties())
                {
                    values[parameter.Name] = parameter.Value.Type == JTokenType.String ? (string)parameter.Value : parameter.Value.ToString(Newtonsoft.Json.Formatting.None);
                }
            }
            return TORTELIOUtility.ReplaceStringWithValue(messageTemplate.Content ?? "", values, "<", ">");
        }
    }
}
