/*
 * Drives the rule classes and rule actions directly and checks what they leave behind: a DAG file
 * and its Airflow entry, a ThingsBoard rule chain, or the notification messages built for users.
 * Each test saves a Rules row with AddRule and rebuilds the rule by id through
 * ClientServer_RuleFactory whenever the stored row changes. A finally block removes the row and
 * its RuleEngineActions through RemoveRule. Airflow and ThingsBoard are read over HTTP at Hosts,
 * with a new ThingsBoard login made for each read.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using DataManagerAPI.Databases.RetailCamControlPanel;
using DataManagerAPI.Service;
using DataManagerAPI.ViewModels;
using FensaTix.DomainObject;
using FensaTix.DomainObject.ViewModel;
using FensaTix.TORTELIOEnum;
using FensaTix.TORTELIOException;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace DataManagerAPI.Tests
{
    /// <summary>
    /// The rules and rule actions, which nothing in the program starts: each is called through its own entry
    /// (ClientServer_RuleFactory, RuleActionFactory) on rows the test makes, against the Airflow and ThingsBoard stand-ins
    /// the fixture starts.
    /// </summary>
    [Collection("Program")]
    public class RulesTests
    {
        /// <summary>
        /// Base address for both services; Airflow paths go under api/v1/dags and ThingsBoard paths
        /// under thingsboard/api.
        /// </summary>
        private const string Hosts = "http://localhost:8901/";

        /// <summary>
        /// The fixture parameter is unused, but asking for it places these tests in the "Program"
        /// collection, so the fixture has started before they run.
        /// </summary>
        public RulesTests(ProgramFixture program)
        {
        }

        private static Rules AddRule(RuleType type, string parameters, bool isActive = false)
        {
            using var db = new RetailCamControlPanelContext();
            // The random CompanyId falls between 880,000,000 and 979,999,999, which keeps the row
            // apart from other companies' rows.
            var rule = new Rules { CompanyId = 880000000L + Random.Shared.Next(100000000), IsActive = isActive, Params = parameters, RuleType = (int)type };
            db.Rules.Add(rule);
            db.SaveChanges();
            return rule;
        }

        private static void SetActive(long ruleId, bool isActive)
        {
            using var db = new RetailCamControlPanelContext();
            // The change is saved to the row, so a rule instance built afterwards by id sees the
            // new IsActive.
            db.Rules.Single(r => r.Id == ruleId).IsActive = isActive;
            db.SaveChanges();
        }

        private static void RemoveRule(long ruleId)
        {
            using var db = new RetailCamControlPanelContext();
            // Where() with RemoveRange makes this a no-op when the rule or its actions are already
            // gone.
            db.Rules.RemoveRange(db.Rules.Where(r => r.Id == ruleId));
            db.RuleEngineActions.RemoveRange(db.RuleEngineActions.Where(a => a.RuleId == ruleId));
            db.SaveChanges();
        }

        private static (HttpStatusCode, JToken) Airflow(string path)
        {
            using var client = new HttpClient();
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes("airflow:airflow")));
            HttpResponseMessage response = client.GetAsync(Hosts + "api/v1/dags/" + path).GetAwaiter().GetResult();
            string text = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
            // An empty body yields a null token, so a caller can still read the status code of an
            // answer with no JSON.
            return (response.StatusCode, text == "" ? null : JToken.Parse(text));
        }

        private static JToken ThingsBoard(string path)
        {
            // The JWT is taken from the "token" field of the JSON held in the login response's
            // Message.
            ResponseVM login = new TBService(new RetailCamControlPanelContext()).TBLoginWithTenantAccount();
            using var client = new HttpClient();
            client.DefaultRequestHeaders.Add("X-Authorization", "Bearer " + JObject.Parse(login.Message)["token"]);
            HttpResponseMessage response = client.GetAsync(Hosts + "thingsboard/api/" + path).GetAwaiter().GetResult();
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            return JToken.Parse(response.Content.ReadAsStringAsync().GetAwaiter().GetResult());
        }

        /// <summary>
        /// Covers a rule's full life in Airflow: created paused, switched by updates, then deleted,
        /// after which further calls throw.
        /// </summary>
        [Fact]
        public void AirflowRule_IsCreatedFromItsTemplate_PausedAndUnpausedByUpdates_AndDeleted()
        {
            // No params stored: the rule's defaults (tag at 48, untag at 0) go into its DAG.
            Rules row = AddRule(RuleType.DeviceHighTemperatureProcessing, null);
            // The DAG id and the file name both follow from the rule's Id, so each test run has
            // its own DAG.
            string dagId = "device_high_temperature_processing__rule_" + row.Id;
            string dagFile = "/tmp/airflow-dags/" + dagId + ".py";
            try
            {
                ClientServer_Rule rule = ClientServer_RuleFactory.CreateInstance(row.Id);
                Assert.IsType<ClientServer_DeviceHighTemperatureProcessingRule>(rule);
                // Creating the rule is expected to write the DAG file checked below and to
                // register the DAG in Airflow.
                rule.OnRuleCreated();

                string dag = File.ReadAllText(dagFile);
                Assert.Contains($"dag_id=\"{dagId}\"", dag);
                Assert.Contains("\"ruleTagThresholdValueCount\": \"48\"", dag);
                Assert.Contains("\"ruleUnTagThresholdValueCount\": \"0\"", dag);
                Assert.DoesNotContain("<", dag);
                // Python's ast module only parses the file without running it; a syntax error
                // gives a non-zero exit code, and stderr becomes the failure message.
                var python = Process.Start(new ProcessStartInfo("python3", $"-c \"import ast,sys; ast.parse(open(sys.argv[1]).read())\" {dagFile}") { RedirectStandardError = true });
                python.WaitForExit();
                Assert.True(python.ExitCode == 0, python.StandardError.ReadToEnd());

                (HttpStatusCode status, JToken created) = Airflow(dagId);
                Assert.Equal(HttpStatusCode.OK, status);
                // AddRule stored IsActive false by default, so the new DAG is expected to start
                // paused.
                Assert.True((bool)created["is_paused"]);
                Assert.Equal("Device High Temperature Processing Rule", (string)created["description"]);

                SetActive(row.Id, true);
                // A fresh instance is built by id so that it reads the IsActive value SetActive
                // just saved.
                ClientServer_RuleFactory.CreateInstance(row.Id).OnRuleUpdated();
                Assert.False((bool)Airflow(dagId).Item2["is_paused"]);

                SetActive(row.Id, false);
                ClientServer_RuleFactory.CreateInstance(row.Id).OnRuleUpdated();
                Assert.True((bool)Airflow(dagId).Item2["is_paused"]);

                ClientServer_RuleFactory.CreateInstance(row.Id).OnRuleDeleted();
                Assert.False(File.Exists(dagFile));
                Assert.Equal(HttpStatusCode.NotFound, Airflow(dagId).Item1);

                // Once gone, the DAG can neither be switched nor deleted again: Airflow answers 404 and the rule says so.
                Assert.Throws<Exception>(() => ClientServer_RuleFactory.CreateInstance(row.Id).OnRuleUpdated());
                Assert.Throws<Exception>(() => ClientServer_RuleFactory.CreateInstance(row.Id).OnRuleDeleted());
            }
            finally
            {
                // File.Delete does not throw when the file is already gone, so this cleanup also
                // holds after a successful OnRuleDeleted.
                File.Delete(dagFile);
                RemoveRule(row.Id);
            }
        }

        [Fact]
        public void ThingsBoardRule_CreatesItsRuleChainFromTheTemplate_KeepsItOnUpdate_AndDeletesIt()
        {
            // The params give the values that must show up in the chain: area ids 501 and 502 and
            // threshold 40 in the filter script, and both recipient settings in the message
            // script. AppRecipients is null and is expected to come out as an empty list.
            Rules row = AddRule(RuleType.WashroomUsageBreached, JsonConvert.SerializeObject(new
            {
                AreaId = new[] { 501, 502 },
                FC05_Threshold = 40,
                SystemIsActive = true,
                SystemTemplate = "washroom-alert",
                SystemRecipients = new[] { "ops@example.com", "lead@example.com" },
                AppIsActive = false,
                AppTemplate = "washroom-app",
                AppRecipients = (string[])null,
            }), true);
            string chainName = "washroom_usage_breached_rule_" + row.Id;
            try
            {
                ClientServer_Rule rule = ClientServer_RuleFactory.CreateInstance(row.Id);
                rule.OnRuleCreated();

                // The search text can match other chain names, so the chain is then picked by its
                // exact name; Single fails if there is none or more than one.
                JToken chain = ThingsBoard("ruleChains?pageSize=100&page=0&textSearch=" + chainName)["data"].Single(c => (string)c["name"] == chainName);
                string chainId = (string)chain["id"]["id"];
                JToken metadata = ThingsBoard($"ruleChain/{chainId}/metadata");
                Assert.Equal(chainId, (string)metadata["ruleChainId"]["id"]);
                JToken[] nodes = metadata["nodes"].ToArray();
                // Five nodes are expected in order: the filter script, the message script, and
                // three REST calls (Message, ConfigurationRequest, area reset).
                Assert.Equal(5, nodes.Length);
                Assert.Equal("var areaIds = [501,502]; return areaIds.indexOf(Number(metadata.areaId)) >= 0 && Number(msg.FC05) >= 40;", (string)nodes[0]["configuration"]["jsScript"]);
                string message = (string)nodes[1]["configuration"]["jsScript"];
                Assert.Contains("systemIsActive: true, systemTemplate: 'washroom-alert', systemRecipients: ['ops@example.com','lead@example.com']", message);
                Assert.Contains("appIsActive: false, appTemplate: 'washroom-app', appRecipients: []", message);
                Assert.Equal("http://localhost:8900/api/Message", (string)nodes[2]["configuration"]["restEndpointUrlPattern"]);
                Assert.Equal("http://localhost:8900/api/ConfigurationRequest", (string)nodes[3]["configuration"]["restEndpointUrlPattern"]);
                Assert.Equal("http://localhost:8900/api/v2/Washroom/Area/${areaId}/ResetMetricCurrentValue", (string)nodes[4]["configuration"]["restEndpointUrlPattern"]);
                // The chain must start at the filter node, so messages are filtered before
                // anything is sent.
                Assert.Equal((string)nodes[0]["id"]["id"], (string)ThingsBoard("ruleChain/" + chainId)["firstRuleNodeId"]["id"]);

                // The washroom rule leaves updates to the base rule, which does nothing: the chain stays as it was.
                SetActive(row.Id, false);
                ClientServer_RuleFactory.CreateInstance(row.Id).OnRuleUpdated();
                // Comparing the full metadata text shows that the update changed no node or
                // connection.
                Assert.Equal(metadata.ToString(), ThingsBoard($"ruleChain/{chainId}/metadata").ToString());

                ClientServer_RuleFactory.CreateInstance(row.Id).OnRuleDeleted();
                Assert.DoesNotContain(ThingsBoard("ruleChains?pageSize=100&page=0&textSearch=" + chainName)["data"], c => (string)c["name"] == chainName);
                // A second delete finds no chain and is expected to throw.
                Assert.Throws<Exception>(() => ClientServer_RuleFactory.CreateInstance(row.Id).OnRuleDeleted());
            }
            finally
            {
                RemoveRule(row.Id);
            }
        }

        [Fact]
        public void RuleFactory_BuildsTheClassOfEachType_AndRefusesAnUnknownTypeOrRule()
        {
            // Every RuleType value must map to a class named "ClientServer_" + type + "Rule";
            // DeviceHighTemperatureProcessing, for example, gives
            // ClientServer_DeviceHighTemperatureProcessingRule. These rows are never saved, since
            // this overload takes the row itself.
            foreach (RuleType type in Enum.GetValues<RuleType>())
            {
                ClientServer_Rule rule = ClientServer_RuleFactory.CreateInstance(new Rules { Id = 7, CompanyId = 3, RuleType = (int)type });
                Assert.Equal("ClientServer_" + type + "Rule", rule.GetType().Name);
            }
            // Both 0 and 999 are expected to be outside the enum and to be refused with
            // InvalidTypeException.
            Assert.Throws<InvalidTypeException>(() => ClientServer_RuleFactory.CreateInstance(new Rules { Id = 7, RuleType = 0 }));
            Assert.Throws<InvalidTypeException>(() => ClientServer_RuleFactory.CreateInstance(new Rules { Id = 7, RuleType = 999 }));
            // By id, -1 names no stored rule, so a different exception type is expected.
            Assert.Throws<TORTELIOException>(() => ClientServer_RuleFactory.CreateInstance(-1L));
        }

        [Fact]
        public void RuleFactory_RefusesParamsThatCannotBeRead()
        {
            // BranchIds is given a string where a list is expected, so reading the params fails.
            Exception refused = Assert.Throws<Exception>(() => ClientServer_RuleFactory.CreateInstance(
                new Rules { Id = 7, RuleType = (int)RuleType.VisitorInMonitor, Params = "{\"BranchIds\": \"not a list\"}" }));
            Assert.Equal("Failed to deserialize params", refused.Message);
        }

        /// <summary>
        /// Two users and a user group of one company: the group holds a third user, the second user again, and a deleted
        /// user.
        /// </summary>
        private sealed class Recipients : IDisposable
        {
            /// <summary>
            /// The random CompanyId falls between 890,000,000 and 989,999,999.
            /// </summary>
            public readonly long CompanyId = 890000000L + Random.Shared.Next(100000000);
            public readonly Users[] Users;
            public readonly ConfigurationUserGroups Group;

            public Recipients()
            {
                using var db = new RetailCamControlPanelContext();
                // Users 1 to 4 are made, and only the fourth is marked deleted.
                Users = Enumerable.Range(1, 4).Select(i => new Users { UserName = $"rule-recipient-{CompanyId}-{i}", Name = "Recipient " + i, IsDeleted = i == 4 }).ToArray();
                db.Users.AddRange(Users);
                Group = new ConfigurationUserGroups { CompanyId = CompanyId };
                db.ConfigurationUserGroups.Add(Group);
                // This first save gives the users and the group their Ids, which the link rows
                // below need.
                db.SaveChanges();
                // Skip(1) links users 2, 3 and 4 to the group, so the second user can be reached
                // both by id and through the group.
                db.UserGroupLinks.AddRange(Users.Skip(1).Select(u => new UserGroupLinks { UserId = u.Id, ConfigurationUserGroupId = Group.Id }));
                db.SaveChanges();
            }

            public void Dispose()
            {
                using var db = new RetailCamControlPanelContext();
                // Links are removed along with the group and users; the users are selected by the
                // Ids they were given on insert.
                db.UserGroupLinks.RemoveRange(db.UserGroupLinks.Where(l => l.ConfigurationUserGroupId == Group.Id));
                db.ConfigurationUserGroups.RemoveRange(db.ConfigurationUserGroups.Where(g => g.Id == Group.Id));
                List<long> ids = Users.Select(u => u.Id).ToList();
                db.Users.RemoveRange(db.Users.Where(u => ids.Contains(u.Id)));
                db.SaveChanges();
            }
        }

        private static RuleEngineActions AddAction(long ruleId, int gateway, object payload)
        {
            using var db = new RetailCamControlPanelContext();
            // The payload is stored as JSON text, which the action later reads when it is built.
            var action = new RuleEngineActions { RuleId = ruleId, Gateway = gateway, Payload = JsonConvert.SerializeObject(payload) };
            db.RuleEngineActions.Add(action);
            db.SaveChanges();
            return action;
        }

        [Fact]
        public void ControlPanelNotificationAction_GivesOneMessagePerRecipient_FilledFromTheRule()
        {
            // Recipients names users 1 and 2 directly and adds users 2, 3 and 4 through the group.
            // Merging the duplicate and dropping deleted user 4 leaves users 1, 2 and 3, one
            // message each.
            using var recipients = new Recipients();
            Rules rule = AddRule(RuleType.DeviceHighTemperatureProcessing, "{\"TagThresholdValue\": 55}");
            MessageTemplates template;
            using (var db = new RetailCamControlPanelContext())
            {
                // Here <RuleId>, <CompanyId> and <TagThresholdValue> are expected to be filled
                // from the rule: the rule's Id, its CompanyId, and 55 from its params.
                template = new MessageTemplates { CompanyId = recipients.CompanyId, Name = "High temperature", Content = "Rule <RuleId> of company <CompanyId>: above <TagThresholdValue> degrees" };
                db.MessageTemplates.Add(template);
                db.SaveChanges();
            }
            try
            {
                RuleEngineActions row = AddAction(rule.Id, (int)MessageGateway.ControlPanelNotification, new
                {
                    MessageTemplateId = template.Id,
                    RecipientIds = new[] { recipients.Users[0].Id, recipients.Users[1].Id },
                    RecipientGroups = new[] { recipients.Group.Id },
                    MessageContent = "not used: the template wins",
                    NotificationType = 2,
                });
                RuleAction action = RuleActionFactory.CreateInstance(row);
                Assert.IsType<ControlPanelNotificationRuleAction>(action);

                List<ControlPanelNotificationMessage> messages = action.ConstructMessageObjects().Cast<ControlPanelNotificationMessage>().ToList();
                // The message user ids are sorted before being compared with the first three
                // users.
                Assert.Equal(recipients.Users.Take(3).Select(u => u.Id), messages.Select(m => m.UserId).OrderBy(id => id));
                Assert.All(messages, m =>
                {
                    // The literal MessageContent in the payload does not appear here, because the
                    // template takes precedence.
                    Assert.Equal($"Rule {rule.Id} of company {rule.CompanyId}: above 55 degrees", m.MessageContent);
                    Assert.Equal(2, m.NotificationType);
                });
            }
            finally
            {
                RemoveRule(rule.Id);
                using var db = new RetailCamControlPanelContext();
                db.MessageTemplates.RemoveRange(db.MessageTemplates.Where(t => t.Id == template.Id));
                db.SaveChanges();
            }
        }

        [Fact]
        public void ControlPanelNotificationAction_WithoutATemplate_SendsItsOwnText_AndRefusesNoRecipientOrAnUnknownGateway()
        {
            using var recipients = new Recipients();
            Rules rule = AddRule(RuleType.DeviceReadinessProcessing, null);
            try
            {
                // With no MessageTemplateId in the payload, the literal MessageContent is expected
                // to be sent unchanged.
                RuleAction literal = RuleActionFactory.CreateInstance(AddAction(rule.Id, (int)MessageGateway.ControlPanelNotification,
                    new { RecipientIds = new[] { recipients.Users[0].Id }, MessageContent = "Device ready", NotificationType = 1 }));
                ControlPanelNotificationMessage message = (ControlPanelNotificationMessage)literal.ConstructMessageObjects().Single();
                Assert.Equal(recipients.Users[0].Id, message.UserId);
                Assert.Equal("Device ready", message.MessageContent);

                // Only the deleted user is named: nobody gets the message, and the action refuses.
                RuleAction nobody = RuleActionFactory.CreateInstance(AddAction(rule.Id, (int)MessageGateway.ControlPanelNotification,
                    new { RecipientIds = new[] { recipients.Users[3].Id }, MessageContent = "Device ready", NotificationType = 1 }));
                // The only named user is the deleted one, which leaves an empty recipient list;
                // the action then throws, and this exact message is expected.
                Assert.Equal("No receipient being found", Assert.Throws<Exception>(() => nobody.ConstructMessageObjects()).Message);

                // Gateway 99 matches no MessageGateway value, so the factory refuses the row
                // before it is ever saved.
                Assert.Throws<InvalidTypeException>(() => RuleActionFactory.CreateInstance(new RuleEngineActions { RuleId = rule.Id, Gateway = 99, Payload = "{}" }));
            }
            finally
            {
                RemoveRule(rule.Id);
            }
        }
    }
}
