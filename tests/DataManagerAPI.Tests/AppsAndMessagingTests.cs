using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using DataManagerAPI.App_Start;
using DataManagerAPI.Databases.RetailCamControlPanel;
using DataManagerAPI.Decorators;
using DataManagerAPI.ViewModels;
using DevExtreme.AspNet.Mvc;
using DomainObject.ViewModel;
using FensaTix.Database.Workspace;
using FensaTix.Domain.Service;
using FensaTix.Domain.Services;
using FensaTix.DomainObject;
using FensaTix.Repository.RetailCamControlPanel;
using FensaTix.Service;
using FensaTix.TORTELIOEnum;
using FensaTix.Utility;
using FensaTix.v3.Domain.Services;
using FensaTix.ValueObject;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Abstractions;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.AspNetCore.Routing;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using VelbeMex.ViewModel;
using Xunit;
using static DataManagerAPI.Tests.TestDatabase;

namespace DataManagerAPI.Tests
{
    /// <summary>
    /// The parts nothing in the program starts (apps, call and contact managers, e-mail, push, the two action
    /// filters), each called through its own entry on data the test makes, against the stand-ins of stubs/hosts.
    /// </summary>
    [Collection("Program")]
    public class AppsAndMessagingTests
    {
        private const string Hosts = "http://localhost:8901/";
        /// <summary>
        /// Sent as the PRIVATE-TOKEN header on every GitLab call made through the GitLab helper.
        /// </summary>
        private const string GitLabToken = "sample-gitlab-token-of-this-machine-only";
        /// <summary>
        /// One client shared by all tests; each call blocks on Result, since these facts are
        /// synchronous.
        /// </summary>
        private static readonly HttpClient Http = new HttpClient();

        /// <summary>
        /// The fixture is taken only so that xUnit starts the program shared by the Program
        /// collection before these tests run; nothing is kept from it.
        /// </summary>
        public AppsAndMessagingTests(ProgramFixture program)
        {
        }

        private static long NewId()
        {
            // Next(1000000) gives 0 to 999999, so ids fall from 918000000 to 918999999; fresh ids
            // per test keep rows of other tests and earlier runs from matching the queries.
            return 918000000L + Random.Shared.Next(1000000);
        }

        // ---- GitLab and Argo CD (the app deployment) ----

        private static string GitLabFileUrl(string path)
        {
            // The path is escaped as one segment, so "template/a.yaml" becomes
            // "template%2Fa.yaml", the form the GitLab files API takes; project 1 is the only
            // project these tests use.
            return Hosts + "gitlab/api/v4/projects/1/repository/files/" + Uri.EscapeDataString(path);
        }

        private static HttpResponseMessage GitLab(HttpMethod method, string url, object body = null)
        {
            var request = new HttpRequestMessage(method, url);
            request.Headers.Add("PRIVATE-TOKEN", GitLabToken);
            if (body != null)
            {
                request.Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
            }
            // Result waits for the answer; an error status does not throw, so callers assert on
            // StatusCode themselves.
            return Http.SendAsync(request).Result;
        }

        private static void CreateGitLabFile(string path, string content)
        {
            var answer = GitLab(HttpMethod.Post, GitLabFileUrl(path), new { branch = "master", content, commit_message = "test" });
            Assert.Equal(HttpStatusCode.Created, answer.StatusCode);
        }

        private static string ReadGitLabFile(string path)
        {
            var answer = GitLab(HttpMethod.Get, GitLabFileUrl(path) + "?ref=master");
            Assert.Equal(HttpStatusCode.OK, answer.StatusCode);
            // The files API returns the file body base64-encoded under "content"; it is decoded
            // and read as UTF-8 to get the YAML text.
            return Encoding.UTF8.GetString(Convert.FromBase64String((string)JObject.Parse(answer.Content.ReadAsStringAsync().Result)["content"]));
        }

        /// <summary>
        /// The deployment project holds the two templates that ship beside App_SalesTracker (put there once per run).
        /// </summary>
        private static void SeedTemplates()
        {
            foreach (string name in new[] { "csp-salestrackerapp-template.yaml", "csp-mariadb-template.yaml" })
            {
                // Uploads only on a 404, so later tests and runs reuse templates already there
                // instead of failing on the Created assertion.
                if (GitLab(HttpMethod.Get, GitLabFileUrl("template/" + name) + "?ref=master").StatusCode == HttpStatusCode.NotFound)
                {
                    // The text comes from the repository's DomainObject/template folder, the same
                    // files the deployment code fills.
                    CreateGitLabFile("template/" + name, File.ReadAllText(Path.Combine(SampleConfig.RepositoryRoot,
                        "006_FensaTix", "src", "FensaTix", "DomainObject", "template", name)));
                }
            }
        }

        private static string ArgoSession()
        {
            // A new session is opened for each Argo call, and its token is read from the "token"
            // field of the answer.
            var answer = Http.PostAsync(Hosts + "argocd/api/v1/session",
                new StringContent("{\"username\":\"admin\",\"password\":\"x\"}", Encoding.UTF8, "application/json")).Result;
            return (string)JObject.Parse(answer.Content.ReadAsStringAsync().Result)["token"];
        }

        private static HttpResponseMessage Argo(HttpMethod method, string path, string body = null)
        {
            var request = new HttpRequestMessage(method, Hosts + "argocd/api/v1/" + path);
            // The session token goes on as a bearer, so each Argo request stands alone and no
            // session state is kept between calls.
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", ArgoSession());
            if (body != null)
            {
                request.Content = new StringContent(body, Encoding.UTF8, "application/json");
            }
            return Http.SendAsync(request).Result;
        }

        private static AppVM SalesTracker(long companyId, string serverGuid)
        {
            // Params is a JSON string, not an object: AppFactory deserializes it, and the test at
            // 505 shows non-JSON params are refused. ServerGuid and the company id end up in the
            // YAML file names, STAUrl in the instance Url.
            return new AppVM
            {
                CompanyId = companyId,
                AppType = (int)VelbeMex.Enums.AppType.SalesTracker,
                Name = "apps-sales-tracker",
                Params = JsonConvert.SerializeObject(new
                {
                    ServerGuid = serverGuid,
                    DataManUrl = "http://localhost:8900",
                    LoggingModuleUrl = "http://localhost:8901",
                    CubeJSUrl = "http://localhost:8901/cubejs-api/v1/load",
                    STAUrl = "sta-" + companyId
                })
            };
        }

        private static void DeleteApps(long companyId)
        {
            Sql("RetailCamControlPanel", "DELETE FROM AppInstances WHERE CompanyId = @c", ("@c", companyId));
        }

        [Fact]
        public void CreateApp_FillsBothTemplatesIntoTheCompanyFolder_RegistersTheArgoApplication_AndStoresTheInstance()
        {
            SeedTemplates();
            long companyId = NewId();
            try
            {
                // Result blocks and wraps any failure in an AggregateException, which the refusal
                // test relies on.
                AppInstances app = new AppDeploymentManager().CreateApp(SalesTracker(companyId, "guid-a")).Result;

                Assert.True(app.Id > 0);
                // The port is stored as a string; Parse fails the test if it is not a number.
                int port = int.Parse(app.MariaDbport);
                Assert.InRange(port, 30000, 32766);
                // Example: company 918000123 with guid-a gives
                // "918000123/csp-salestrackerapp_guid-a_918000123.yaml", the folder named by the
                // company id.
                Assert.Equal($"{companyId}/csp-salestrackerapp_guid-a_{companyId}.yaml", app.YamlfileLocation);
                Assert.Equal($"sta-{companyId}.fensatix.com", app.Url);
                using (var db = new RetailCamControlPanelContext())
                {
                    // A fresh context reads the row from the database rather than the entity
                    // CreateApp returned.
                    Assert.Equal(port.ToString(), db.AppInstances.Single(a => a.CompanyId == companyId).MariaDbport);
                }

                string appYaml = ReadGitLabFile(app.YamlfileLocation);
                // No placeholder of the template is left unfilled.
                Assert.DoesNotContain("<To_Replace", appYaml);
                Assert.Contains($"name: salestracker-{companyId}", appYaml);
                // The same port appears in the app's connection string and in the database YAML at
                // 460, which ties the two deployments together.
                Assert.Contains($"MariaDBConnection: server={companyId}-db.cs.fensatix.example;port={port};database=sales_tracker_app;", appYaml);
                Assert.Contains("url: sta-" + companyId, appYaml);
                Assert.Contains("DataManUrl: http://localhost:8900", appYaml);
                string dbYaml = ReadGitLabFile($"{companyId}/csp-mariadb_guid-a_{companyId}.yaml");
                Assert.Contains($"name: {companyId}-db", dbYaml);
                Assert.Contains($"port: {port}", dbYaml);

                // The Argo application is named company-<id>-csp, takes its source from the
                // company's folder and deploys into the csp namespace.
                JObject argo = JObject.Parse(Argo(HttpMethod.Get, $"applications/company-{companyId}-csp").Content.ReadAsStringAsync().Result);
                Assert.Equal("./" + companyId, (string)argo["spec"]["source"]["path"]);
                Assert.Equal("csp", (string)argo["spec"]["destination"]["namespace"]);
            }
            finally
            {
                DeleteApps(companyId);
            }
        }

        [Fact]
        public void CreateApp_ForACompanyWhoseFolderExists_CallsNoArgo_ButWithoutTheFolder_AnArgoRefusalStoresNothing()
        {
            SeedTemplates();
            long known = NewId(), fresh = NewId();
            // Argo CD holds an application of another spec under each company's name: a call to create it is refused.
            foreach (long company in new[] { known, fresh })
            {
                Assert.Equal(HttpStatusCode.OK, Argo(HttpMethod.Post, "applications",
                    $"{{\"metadata\":{{\"name\":\"company-{company}-csp\"}},\"spec\":{{\"project\":\"other\"}}}}").StatusCode);
            }
            // Writing a file first makes the known company's folder exist before CreateApp runs.
            CreateGitLabFile($"{known}/earlier.yaml", "kind: earlier");
            try
            {
                // This succeeds despite the conflicting Argo application, which shows CreateApp
                // skips the Argo call when the folder exists.
                AppInstances app = new AppDeploymentManager().CreateApp(SalesTracker(known, "guid-b")).Result;
                Assert.Equal(known, app.CompanyId);

                // For the fresh company the folder is new, so Argo is called and refuses; Result
                // wraps the exception, hence the inner message is checked.
                var refused = Assert.Throws<AggregateException>(() => new AppDeploymentManager().CreateApp(SalesTracker(fresh, "guid-c")).Result);
                Assert.Equal("Failed call ArgoCD api", refused.InnerException.Message);
                using var db = new RetailCamControlPanelContext();
                // A new context confirms no instance row was written after the refusal.
                Assert.False(db.AppInstances.Any(a => a.CompanyId == fresh));
            }
            finally
            {
                DeleteApps(known);
                DeleteApps(fresh);
            }
        }

        [Fact]
        public void AppFactory_RefusesAnUnknownAppType_AndASalesTrackerWhoseParamsAreNotJson()
        {
            // An unmatched AppType throws the domain's InvalidTypeException; Assert.Throws matches
            // the exact type, so at 505 a subclass of Exception would fail the test.
            Assert.Throws<FensaTix.TORTELIOException.InvalidTypeException>(() => AppFactory.CreateInstance(new AppVM { CompanyId = 1, AppType = 99, Params = "{}" }));
            var bad = Assert.Throws<Exception>(() => AppFactory.CreateInstance(new AppVM { CompanyId = 1, AppType = 1, Params = "not json" }));
            Assert.Equal("Failed to deserialize params", bad.Message);
        }

        [Fact]
        public void AppManager_GivesTheAppsOfTheTokensCompany_AndRefusesAnUnreadableToken()
        {
            long mine = NewId(), other = NewId();
            var repository = new RCCP_AppInstanceRepository();
            // One row per company, written straight through the repository, so the filter by the
            // token's company can be seen.
            repository.Create(new AppInstances { CompanyId = mine, AppType = 1, Name = "apps-mine", CreatedUtcDateTime = DateTime.UtcNow });
            repository.Create(new AppInstances { CompanyId = other, AppType = 1, Name = "apps-other", CreatedUtcDateTime = DateTime.UtcNow });
            try
            {
                // HexToken builds the token string that GetAccessibleApps reads the company id
                // from.
                string token = AreasApiTests.HexToken(new AccessToken { CompanyID = mine, Role = "admin" });
                Assert.Equal(new[] { "apps-mine" }, new AppManager().GetAccessibleApps(token).Select(a => a.Name).ToArray());
                // "zz" cannot be read as a token, so the manager throws with this exact message.
                Assert.Equal("Invalid access token", Assert.Throws<Exception>(() => new AppManager().GetAccessibleApps("zz")).Message);
            }
            finally
            {
                DeleteApps(mine);
                DeleteApps(other);
            }
        }

        // ---- Call centre (Workspace database) ----

        [Fact]
        public void CallManager_KeepsOneOpenCallPerTypeAndOpportunity_AndUpdatesRemarkAssigneeAndDone()
        {
            // Ids stay below 919000000, well under int.MaxValue, so the cast keeps the value.
            int opportunity = (int)NewId();
            var manager = new CallManager();
            try
            {
                // The first request for this call type and opportunity is stored with the given
                // assignee and a creation time.
                manager.CreateCallRequest(new CallCentreVM { CallType = 2, OpportunityId = opportunity, Assignee = 5, CallStatus = 1 });
                long id;
                using (var db = new WorkspaceContext())
                {
                    var call = db.FensaTixCallCentre.Single(c => c.OpportunityId == opportunity);
                    id = call.Id;
                    Assert.Equal(5, call.Assignee);
                    Assert.NotNull(call.UtcCreatedDateTime);
                }

                // A second request of the same type and opportunity while the first is not done is
                // refused; EndsWith allows a prefix before the message.
                var open = Assert.Throws<Exception>(() => manager.CreateCallRequest(new CallCentreVM { CallType = 2, OpportunityId = opportunity, CallStatus = 1 }));
                Assert.EndsWith("Call List has been exists!", open.Message);

                // Each update is keyed by the row id read above, and all three changes are checked
                // together at 557.
                manager.UpdateRemark(id, "call back on Monday");
                manager.SetAssignee(id, 9);
                manager.DoneCall(id, 3);
                using (var db = new WorkspaceContext())
                {
                    var call = db.FensaTixCallCentre.Single(c => c.Id == id);
                    Assert.Equal(("call back on Monday", 9, 3), (call.Remark, call.Assignee, call.CallStatus));
                    Assert.NotNull(call.UtcCallDoneDate);
                }

                // Once done (status 3), another call of the same type and opportunity may be requested.
                manager.CreateCallRequest(new CallCentreVM { CallType = 2, OpportunityId = opportunity, CallStatus = 1 });
                using (var db = new WorkspaceContext())
                {
                    // Two rows: the done call and the new one.
                    Assert.Equal(2, db.FensaTixCallCentre.Count(c => c.OpportunityId == opportunity));
                }
                // Id -1 matches no row, so SetAssignee throws rather than doing nothing.
                Assert.EndsWith("Call Log doesn't exists", Assert.Throws<Exception>(() => manager.SetAssignee(-1, 1)).Message);
            }
            finally
            {
                // Clearing by opportunity removes both rows the test made.
                Sql("Workspace", "DELETE FROM FensaTixCallCentre WHERE OpportunityId = @o", ("@o", opportunity));
            }
        }

        // ---- Recipient groups (Cube.js stand-in) ----

        [Fact]
        public void ContactManager_ListsTheGroupsCustomerContacts_ItsLog_AndTheCompanyUsersNotInIt()
        {
            long group = NewId(), company = NewId();
            string c = company.ToString();
            // Ann and Bob are in group g with entity type 1, Cy is in g with type 2, Di is in
            // group g+1; only Ann and Bob are expected back, so both the type and the group filter
            // count. CompanyId is passed as a string here.
            Sql("cubejs", "INSERT INTO recipient_group_list (ContactId, Name, GroupId, EntityType, CompanyId) VALUES " +
                "(@g + 1, 'Ann', @g, 1, @c), (@g + 2, 'Bob', @g, 1, @c), (@g + 3, 'Cy', @g, 2, @c), (@g + 4, 'Di', @g + 1, 1, @c)", ("@g", group), ("@c", c));
            // Only the first row matches both the group and the company; the other two differ in
            // entity id or group and must not appear.
            Sql("cubejs", "INSERT INTO recipient_group_action_log (ContactGroupId, Message, EntityType, EntityTypeId) VALUES " +
                "(@g, 'added Ann', 1, @c), (@g, 'elsewhere', 1, @c + 1), (@g + 1, 'other group', 1, @c)", ("@g", group), ("@c", company));
            // Ann's UserId equals her ContactId in the group, Eve is in the company but not the
            // group, and Fay belongs to another company, so only Eve is available.
            Sql("cubejs", "INSERT INTO user_list (UserId, Name, Email, EntityTypeId, CompanyId, LastLoginDateTime, PatchToKCState, ResellerId) VALUES " +
                "(@g + 1, 'Ann', 'ann@x', @c, @c, NOW(), 0, 0), (@g + 5, 'Eve', 'eve@x', @c, @c, NOW(), 0, 0), (@g + 6, 'Fay', 'fay@x', @c + 1, @c + 1, NOW(), 0, 0)",
                ("@g", group), ("@c", company));
            try
            {
                string token = AreasApiTests.HexToken(new AccessToken { CompanyID = company, Role = "admin" });
                var manager = new ContactManager();

                // Default load options mean no paging or filter; the row count comes back through
                // the out parameter.
                var members = manager.GetSelectedRecipientGroupUser(new DataSourceLoadOptions(), out int total, group, token).ToList();
                Assert.Equal(new[] { "Ann", "Bob" }, members.Select(m => m.Name).OrderBy(n => n).ToArray());
                Assert.Equal(2, total);

                var log = manager.GetSelectedRecipientGroupActionLog(new DataSourceLoadOptions(), out total, group, token).ToList();
                Assert.Equal(new[] { "added Ann" }, log.Select(l => l.Message).ToArray());

                var available = manager.GetRecipientGroupAvailableUser(new DataSourceLoadOptions(), out total, group, token).ToList();
                Assert.Equal(new[] { "Eve" }, available.Select(u => u.Name).ToArray());
            }
            finally
            {
                // The ranges g to g+6 cover every id the inserts used.
                Sql("cubejs", "DELETE FROM recipient_group_list WHERE GroupId IN (@g, @g + 1)", ("@g", group));
                Sql("cubejs", "DELETE FROM recipient_group_action_log WHERE ContactGroupId IN (@g, @g + 1)", ("@g", group));
                Sql("cubejs", "DELETE FROM user_list WHERE UserId BETWEEN @g AND @g + 6", ("@g", group));
            }
        }

        [Fact]
        public void AreaManagerAndTagManager_EmptyInTheFirstCommit_RunAndChangeNothing()
        {
            // These calls only check that the empty members run without throwing.
            new AreaManager().DeleteArea(NewId());
            var tags = new TagManagerService();
            tags.CreateTag(); tags.UpdateTag(); tags.DeleteTag(); tags.GetTags(); tags.GetTag(); tags.CreateTaggedEntity();
            tags.GetTaggedEntity(); tags.DeleteTaggedEntity(); tags.TagEntity(); tags.UntagEntity(); tags.TagDevice();
            tags.UntagDevice(); tags.TagSite(); tags.UntagSite();
        }

        // ---- E-mail (SMTP stand-in on localhost:8925) ----

        private static JArray MailsTo(string address)
        {
            return JArray.Parse(Http.GetStringAsync(Hosts + "smtp/messages?to=" + Uri.EscapeDataString(address)).Result);
        }

        private static string NewAddress(string name)
        {
            return $"{name}-{Guid.NewGuid():N}@mail.test";
        }

        /// <summary>
        /// Serves one file over HTTP on a free port of this machine (the attachment to fetch) while the action runs.
        /// </summary>
        private static T WithServedFile<T>(string name, string content, Func<string, T> action)
        {
            // Binding port 0 lets the system pick a free port; the probe is stopped so the
            // HttpListener can take that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var listener = new HttpListener();
            listener.Prefixes.Add($"http://localhost:{port}/");
            listener.Start();
            Task.Run(() =>
            {
                // Stop at 674 makes GetContext throw, which ends the loop through the catch below.
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try
                    {
                        context = listener.GetContext();
                    }
                    catch (Exception)
                    {
                        return;
                    }
                    byte[] bytes = Encoding.UTF8.GetBytes(content);
                    // Only /files/<name> gets 200 with the content; any other path gets 404, which
                    // the missing attachment test uses.
                    context.Response.StatusCode = context.Request.Url.AbsolutePath == "/files/" + name ? 200 : 404;
                    if (context.Response.StatusCode == 200)
                    {
                        context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    }
                    context.Response.Close();
                }
            });
            try
            {
                // The action gets a base URL ending in /files/, so appending the file name gives
                // the served path.
                return action($"http://localhost:{port}/files/");
            }
            finally
            {
                // Stopping in finally ends the listener task even when the action throws.
                listener.Stop();
            }
        }

        [Fact]
        public void SendEmail_ThroughTheCompanysServer_FallsBackFromSsl_FetchesTheAttachment_AndLeavesTheMonitorOut()
        {
            string to = NewAddress("to"), cc = NewAddress("cc"), bcc = NewAddress("bcc");
            var server = new MailServer(new CompanySettings
            {
                SmtpServer = "localhost", SmtpPort = 8925, SmtpUseSsl = (int)SSLType.Auto, SmtpFrom = "company@mail.test",
                SmtpRequiredAuthentication = true, SmtpUsername = "company", SmtpPassword = "secret"
            });
            // The monitor address is included among recipients to check it is dropped before
            // sending.
            var email = new Email
            {
                mailServer = server,
                Subject = "Weekly report apps",
                MessageContent = "<p>Attached.</p>",
                RecipientEmailList = new List<string> { to, "mail.monitor@mailcheck.example" },
                Cc = new List<string> { cc },
                Bcc = new List<string> { bcc }
            };

            ResponseVM result = WithServedFile("weekly.csv", "site,count\nA,12\n", baseUrl =>
            {
                email.Attachments = new List<string> { baseUrl + "weekly.csv" };
                return new EmailService().SendEmail(email);
            });

            Assert.True(result.IsSuccessful, result.ErrorMessage + " " + result.ExtraInformation);
            Assert.Equal(SSLType.No, server.SMTPUseSSL);
            // Exactly one message reached the main recipient.
            JObject mail = (JObject)Assert.Single(MailsTo(to));
            Assert.Equal("company@mail.test", (string)mail["from"]);
            // The envelope carries to, cc and bcc; their order is not fixed, so both sides are
            // sorted.
            Assert.Equal(new[] { bcc, cc, to }.OrderBy(a => a), mail["to"].Select(a => (string)a).OrderBy(a => a));
            string data = (string)mail["data"];
            Assert.Contains("Subject: Weekly report apps", data);
            Assert.Contains("weekly.csv", data);
            // The bcc address travels only in the envelope and never in the message headers or
            // body.
            Assert.DoesNotContain(bcc, data);
            Assert.DoesNotContain("mail.monitor@mailcheck.example", mail["to"].ToString());
        }

        [Fact]
        public void SendEmail_WithoutAServer_UsesTheSystems_AndRefusesNoRecipientsABadAddressAndAMissingAttachment()
        {
            string to = NewAddress("plain");
            ResponseVM sent = new EmailService().SendEmail(new Email { Subject = "System", MessageContent = "hi", RecipientEmailList = new List<string> { to } });
            Assert.True(sent.IsSuccessful, sent.ErrorMessage);
            // With no mail server set, the system sender address is used.
            Assert.Equal("data-manager@localhost", (string)Assert.Single(MailsTo(to))["from"]);

            // The monitor address is the only recipient, so once it is dropped none remain.
            ResponseVM none = new EmailService().SendEmail(new Email { Subject = "x", RecipientEmailList = new List<string> { "mail.monitor@mailcheck.example" } });
            Assert.Equal((false, "Recipient not found."), (none.IsSuccessful, none.ErrorMessage));

            ResponseVM bad = new EmailService().SendEmail(new Email { Subject = "x", RecipientEmailList = new List<string> { "not an address" } });
            Assert.Equal((false, "Contains Invalid Mail Address."), (bad.IsSuccessful, bad.ErrorMessage));

            string missingTo = NewAddress("missing");
            ResponseVM missing = WithServedFile("there.csv", "x", baseUrl => new EmailService().SendEmail(new Email
            {
                Subject = "x", RecipientEmailList = new List<string> { missingTo }, Attachments = new List<string> { baseUrl + "gone.csv" }
            }));
            Assert.False(missing.IsSuccessful);
            // A 404 on the attachment fails the whole send, and the check below shows nothing was
            // delivered.
            Assert.StartsWith("Attachment not found. File Name: http://localhost:", missing.ErrorMessage);
            Assert.Empty(MailsTo(missingTo));
        }

        // ---- Push (FCM stand-in) ----

        [Fact]
        public void FCM_SendsTheNotificationAndDataToADeviceOrATopic_AtTheConfiguredAddress()
        {
            string device = "device-" + Guid.NewGuid().ToString("N");
            // Sender id "4242" and a notification with title and body plus one data entry.
            var response = FCMUtility.SendMessageToDevice("server-key-apps", "4242", device, FCMUtility.ConstructNotification("Door", "Opened"),
                new Dictionary<string, string> { ["siteId"] = "7" });
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            Assert.Equal(1, (int)JObject.Parse(response.Content)["success"]);
            JObject kept = (JObject)Assert.Single(JArray.Parse(Http.GetStringAsync(Hosts + "fcm/messages?to=" + device).Result));
            Assert.Equal(("server-key-apps", "id=4242"), ((string)kept["key"], (string)kept["sender"]));
            Assert.Equal(("Door", "Opened", "7"), ((string)kept["body"]["notification"]["title"], (string)kept["body"]["notification"]["body"], (string)kept["body"]["data"]["siteId"]));

            string topic = "apps-" + Guid.NewGuid().ToString("N");
            var toTopic = FCMUtility.SendMessageToTopic("server-key-apps", "4242", topic);
            Assert.NotNull(JObject.Parse(toTopic.Content)["message_id"]);
            // Topic messages are addressed to "/topics/<name>", escaped in the query.
            Assert.Single(JArray.Parse(Http.GetStringAsync(Hosts + "fcm/messages?to=" + Uri.EscapeDataString("/topics/" + topic)).Result));

            // An HTTP error comes back in the response, not as an exception.
            Assert.Equal(HttpStatusCode.Unauthorized, FCMUtility.SendMessageToDevice("", "4242", device).StatusCode);
        }

        // ---- The action filters ----

        private static ActionExecutingContext ActionContext(Action<HttpContext> arrange)
        {
            // A bare request; arrange sets the header or connection the filter under test reads.
            var http = new DefaultHttpContext();
            arrange(http);
            // Empty route data, descriptor, filter list and arguments with a null controller
            // suffice; Result stays null unless the filter sets it.
            return new ActionExecutingContext(new ActionContext(http, new RouteData(), new ActionDescriptor()),
                new List<IFilterMetadata>(), new Dictionary<string, object>(), null);
        }

        private static string KeycloakPost(string path, string bearer, HttpContent content, HttpStatusCode expected)
        {
            var request = new HttpRequestMessage(HttpMethod.Post, Hosts + path) { Content = content };
            if (bearer != null)
            {
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", bearer);
            }
            var answer = Http.SendAsync(request).Result;
            // Each admin step must answer with the expected status or the test stops there.
            Assert.Equal(expected, answer.StatusCode);
            return answer.Content.ReadAsStringAsync().Result;
        }

        [Fact]
        public void ScopeAuthorization_AllowsATokenWhoseKeycloakRolesGrantTheScope_AndRefusesTheRest()
        {
            string client = "apps-" + Guid.NewGuid().ToString("N").Substring(0, 8), scope = client + "-view";
            string token = (string)JObject.Parse(KeycloakPost("realms/retailcam/protocol/openid-connect/token", null, new FormUrlEncodedContent(new Dictionary<string, string>
            {
                ["grant_type"] = "client_credentials", ["client_id"] = client, ["client_secret"] = "s"
            }), HttpStatusCode.OK))["access_token"];
            // The service account user, a realm role named after the scope, and a mapping of that
            // role to the user make the token grant the scope.
            KeycloakPost("admin/realms/retailcam/users", token, new StringContent("{\"username\":\"service-account-" + client + "\"}", Encoding.UTF8, "application/json"), HttpStatusCode.Created);
            KeycloakPost("admin/realms/retailcam/roles", token, new StringContent("{\"name\":\"" + scope + "\"}", Encoding.UTF8, "application/json"), HttpStatusCode.Created);
            var find = new HttpRequestMessage(HttpMethod.Get, Hosts + "admin/realms/retailcam/users?exact=true&username=service-account-" + client);
            find.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
            // The exact username search is expected to return one user; its id is used for the
            // role mapping.
            string userId = (string)JArray.Parse(Http.SendAsync(find).Result.Content.ReadAsStringAsync().Result)[0]["id"];
            KeycloakPost($"admin/realms/retailcam/users/{userId}/role-mappings/realm", token,
                new StringContent("[{\"name\":\"" + scope + "\"}]", Encoding.UTF8, "application/json"), HttpStatusCode.NoContent);

            // The filter takes the Authorization header as the token itself and sends it on as a bearer.
            var allowed = ActionContext(h => h.Request.Headers["Authorization"] = token);
            new ScopeAuthorization(scope).OnActionExecuting(allowed);
            // A null Result means the filter let the action run.
            Assert.Null(allowed.Result);

            var otherScope = ActionContext(h => h.Request.Headers["Authorization"] = token);
            new ScopeAuthorization(client + "-edit").OnActionExecuting(otherScope);
            // The token's roles do not include this scope, so the filter answers Unauthorized.
            Assert.IsType<UnauthorizedResult>(otherScope.Result);

            var noHeader = ActionContext(h => { });
            new ScopeAuthorization(scope).OnActionExecuting(noHeader);
            // Without an Authorization header there is no token to check.
            Assert.IsType<UnauthorizedResult>(noHeader.Result);

            var unknownToken = ActionContext(h => h.Request.Headers["Authorization"] = "not-issued");
            new ScopeAuthorization(scope).OnActionExecuting(unknownToken);
            Assert.IsType<UnauthorizedResult>(unknownToken.Result);
        }

        [Fact]
        public void OnlyAllowLocalServer_LetsThisServersAddressThrough_AndRedirectsAnyOtherToIt()
        {
            // A loopback remote address passes without a result.
            var local = ActionContext(h => h.Connection.RemoteIpAddress = IPAddress.Parse("127.0.0.1"));
            new OnlyAllowLocalServerAttribute().OnActionExecuting(local);
            Assert.Null(local.Result);

            var remote = ActionContext(h =>
            {
                h.Connection.RemoteIpAddress = IPAddress.Parse("10.9.8.7");
                // The host is set, yet the redirect target asserted below is the loopback address
                // whatever the request's host.
                h.Request.Host = new HostString("localhost:8900");
            });
            new OnlyAllowLocalServerAttribute().OnActionExecuting(remote);
            Assert.Equal("127.0.0.1", Assert.IsType<RedirectResult>(remote.Result).Url);
        }
    }
}
