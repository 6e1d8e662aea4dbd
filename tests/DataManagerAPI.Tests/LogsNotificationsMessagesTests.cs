/*
 * Drives the logging, server-listener, notification, message, upload and occupancy endpoints
 * through the shared test client and checks their side effects. These are broker messages recorded
 * as JSON lines in files under the working directory, rows in RetailCamControlPanel, scheduled
 * runs read back through Utility.GetDagRuns, and the gateway's record of sent messages. Every test
 * makes its own markers, ids or channels, so its records can be picked out among those of other
 * tests, and removes the rows it created. HexToken and Send are internal, reachable from other
 * classes in the test assembly, and Send fails the test on any non-success HTTP status.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using DataManagerAPI.Databases.RetailCamControlPanel;
using DataManagerAPI.Helpers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace DataManagerAPI.Tests
{
    /// <summary>
    /// Logging, ServerListener, Notification, Message and Occupancy through the running program, on rows and messages
    /// each test makes with values of its own.
    /// </summary>
    [Collection("Program")]
    public class LogsNotificationsMessagesTests
    {
        private readonly ProgramFixture program;

        public LogsNotificationsMessagesTests(ProgramFixture program)
        {
            this.program = program;
        }

        /// <summary>
        /// The prefix plus the first 10 hex digits of a Guid, so Unique("log") is log followed by
        /// 10 hex digits.
        /// </summary>
        private static string Unique(string prefix) => prefix + Guid.NewGuid().ToString("N").Substring(0, 10);

        /// <summary>
        /// Gives 700000000 to 799999999, apart from the 900000000 and 920000000 bands used by
        /// CrudServicesTests and CompanySettingsTests.
        /// </summary>
        private static long UniqueId() => 700000000L + Random.Shared.Next(100000000);

        internal static string HexToken(long userId, long companyId)
        {
            // The hex of the UTF-16 bytes of a JSON object such as {"UserID":1,"CompanyID":1}.
            return Convert.ToHexString(Encoding.Unicode.GetBytes(JsonConvert.SerializeObject(new { UserID = userId, CompanyID = companyId })));
        }

        internal static JToken Send(HttpClient client, HttpMethod method, string url, object body = null, string aToken = null)
        {
            var request = new HttpRequestMessage(method, url);
            if (body != null)
            {
                request.Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
            }
            if (aToken != null)
            {
                request.Headers.Add("AToken", aToken);
            }
            HttpResponseMessage response = client.SendAsync(request).Result;
            string text = response.Content.ReadAsStringAsync().Result;
            // Fails with the status and body in the message, so callers only get 2xx answers;
            // refusals reported inside the envelope's Status still pass through.
            Assert.True(response.IsSuccessStatusCode, response.StatusCode + " " + text);
            // An empty body gives null, so callers that index the result need the endpoint to
            // return JSON.
            return text.Length == 0 ? null : JToken.Parse(text);
        }

        /// <summary>
        /// The messages kept for a topic by a broker stand-in (PulsarMessages or KafkaMessages), waiting for one that
        /// holds the marker (the sends are not awaited by the controllers).
        /// </summary>
        private static JObject WaitForMessage(string folder, string topic, string marker)
        {
            // Each topic has its own file, topic.jsonl, under the given folder; every line is one
            // recorded message whose message field holds the payload text.
            string file = Path.Combine(Directory.GetCurrentDirectory(), folder, topic + ".jsonl");
            // Fifty tries with 100 ms sleeps wait about 5 seconds before the test fails.
            for (int i = 0; i < 50; i++)
            {
                if (File.Exists(file))
                {
                    // The first line holding the marker is taken, so each marker must be unique to
                    // its test.
                    string line = File.ReadAllLines(file).FirstOrDefault(l => l.Contains(marker));
                    if (line != null)
                    {
                        return JObject.Parse(line);
                    }
                }
                Thread.Sleep(100);
            }
            throw new Xunit.Sdk.XunitException($"No message with {marker} in {file}");
        }

        [Fact]
        public void CreateLog_SendsEachEntryAsAComponentReviewProductionLogToTheRawLogTopic()
        {
            string marker = Unique("log");
            // The C# escapes leave a backslash before each inner quote of the entry text.
            JToken answer = Send(program.Client, HttpMethod.Post, "Logging/CreateLog", new[] { $"{{\\\"Serial\\\":\\\"{marker}\\\"}}" });
            Assert.Equal(200, (int)answer["Status"]);

            // The recorded message field is itself JSON text, so it is parsed a second time to
            // reach Action and LogType.
            JObject payload = JObject.Parse((string)WaitForMessage("PulsarMessages", "general-raw-log", marker)["message"]);
            Assert.Equal("Component Review", (string)payload["Action"]);
            Assert.Equal((int)DataManagerAPI.EnumItem.LogType.ProductionLog, (int)payload["LogType"]);
            // The backslashes are stripped before the entry is logged.
            Assert.Equal($"{{\"Serial\":\"{marker}\"}}", (string)payload["ActionDetails"]);
        }

        [Fact]
        public void CreateKafkaLog_KeepsTheBodyUnderTheTopic()
        {
            // A fresh topic name gives this test a file of its own under KafkaMessages.
            string topic = Unique("kafka-");
            string marker = Unique("k");
            Send(program.Client, HttpMethod.Post, "Logging/CreateKafkaLog?topic=" + topic, new { Marker = marker });
            JObject message = WaitForMessage("KafkaMessages", topic, marker);
            Assert.Equal(marker, (string)JObject.Parse((string)message["message"])["Marker"]);
        }

        [Fact]
        public void CreateJobPulsar_SendsTheBodyToTheGivenTopic()
        {
            string topic = Unique("job-");
            string marker = Unique("j");
            Send(program.Client, HttpMethod.Post, "Logging/CreateJobPulsar?topic=" + topic, new { Marker = marker });
            Assert.Equal(marker, (string)JObject.Parse((string)WaitForMessage("PulsarMessages", topic, marker)["message"])["Marker"]);
        }

        [Fact]
        public void ProcessNotificationMessage_NeedsAJwt_StoresTheMessageAndItsDeviceLink_AndLogsTheBreach()
        {
            string content = Unique("breach");
            string device = Unique("DEV");
            var body = new { MessageContent = content, NotificationDateTime = DateTime.UtcNow, DeviceId = device, Type = "Area", TypeId = device, BreachValue = 7.5 };
            var anonymous = program.Client.PostAsync("ServerListener/Consumer_ProcessNotificationMessage",
                new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json")).Result;
            // Posted with the plain client, which has no JWT, so the answer is 401.
            Assert.Equal(HttpStatusCode.Unauthorized, anonymous.StatusCode);

            // The client from Authorized() carries the JWT, and no AToken is sent.
            Assert.Equal(200, (int)Send(program.Authorized(), HttpMethod.Post, "ServerListener/Consumer_ProcessNotificationMessage", body)["Status"]);

            using (var db = new RetailCamControlPanelContext())
            {
                var message = db.NotificationMessages.Single(m => m.MessageContent == content);
                var link = db.NotificationUserLinks.Single(l => l.NotificationMessageId == message.Id);
                Assert.Equal(device, link.DeviceId);
                Assert.Null(link.UserId);
                Assert.Equal(2, link.NotificationReadSource);
                db.NotificationUserLinks.Remove(link);
                db.NotificationMessages.Remove(message);
                db.SaveChanges();
            }
            // The breach log is found by the device text it contains, and its ActionDetails is
            // JSON text holding the breach value.
            JObject log = JObject.Parse((string)WaitForMessage("PulsarMessages", "general-raw-log", device)["message"]);
            Assert.Equal("Threshold Breached", (string)log["Action"]);
            Assert.Equal(7.5, (double)JObject.Parse((string)log["ActionDetails"])["Value"]);
        }

        [Fact]
        public void ScheduleWashroomNotification_CreatesTheDagRun_AndMovesASecondRunOfTheSameMomentOnByOneMillisecond()
        {
            string aToken = HexToken(1, 1);
            // The base 1600000000000 plus a multiple of 1000 keeps the timestamp on a whole second
            // in milliseconds, so the second run's 1 ms shift cannot equal another test's
            // timestamp.
            long timestamp = 1600000000000L + Random.Shared.Next(1000000000) * 1000L;
            JToken first = Send(program.Client, HttpMethod.Post, "Notification/ScheduleWashroomNotification",
                new { AreaId = "11", Timestamp = timestamp, EmailTemplateId = "tpl" }, aToken);
            Assert.Equal(200, (int)first["Status"]);
            // The run id joins the timestamp and the area id with an underscore, so area 11 at
            // 1600000005000 gives 1600000005000_11.
            Assert.Equal($"{timestamp}_11", (string)first["Data"]);

            // Another area at the same moment: Airflow refuses a second run of the logical date, so it goes 1 ms on.
            JToken second = Send(program.Client, HttpMethod.Post, "Notification/ScheduleWashroomNotification",
                new { AreaId = "12", Timestamp = timestamp, EmailTemplateId = "tpl" }, aToken);
            Assert.Equal($"{timestamp + 1}_12", (string)second["Data"]);

            // Message holds JSON text whose dag_runs array lists each run's id and conf.
            var runs = JObject.Parse(Utility.GetDagRuns("schedule_washroom_notification").Message)["dag_runs"];
            var run = runs.Single(r => (string)r["dag_run_id"] == $"{timestamp + 1}_12");
            Assert.Equal("12", (string)run["conf"]["AreaId"]);
            Assert.Equal("tpl", (string)run["conf"]["EmailTemplateId"]);
        }

        [Fact]
        public void ScheduleWashroomNotification_AnswersUnauthorizedWithoutAToken_AndBadRequestWithoutTemplate()
        {
            // With no AToken the envelope's Status is 401, and with a token but an empty
            // EmailTemplateId it is 400.
            Assert.Equal(401, (int)Send(program.Client, HttpMethod.Post, "Notification/ScheduleWashroomNotification",
                new { AreaId = "1", Timestamp = 1, EmailTemplateId = "t" })["Status"]);
            Assert.Equal(400, (int)Send(program.Client, HttpMethod.Post, "Notification/ScheduleWashroomNotification",
                new { AreaId = "1", Timestamp = 1, EmailTemplateId = "" }, HexToken(1, 1))["Status"]);
        }

        [Fact]
        public void CancelWashroomNotification_DeletesTheRun_AndTellsWhenItIsGone()
        {
            string aToken = HexToken(1, 1);
            long timestamp = 1600000000000L + Random.Shared.Next(1000000000) * 1000L;
            string runId = (string)Send(program.Client, HttpMethod.Post, "Notification/ScheduleWashroomNotification",
                new { AreaId = "21", Timestamp = timestamp, EmailTemplateId = "tpl" }, aToken)["Data"];

            JToken cancelled = Send(program.Client, HttpMethod.Post, "Notification/CancelWashroomNotification", new { dagRunId = runId }, aToken);
            Assert.Equal("OK", (string)cancelled["Message"]);
            Assert.DoesNotContain(JObject.Parse(Utility.GetDagRuns("schedule_washroom_notification").Message)["dag_runs"], r => (string)r["dag_run_id"] == runId);

            // Cancelling a run that no longer exists is not an error: Status stays 200 and Message
            // names the id.
            JToken again = Send(program.Client, HttpMethod.Post, "Notification/CancelWashroomNotification", new { dagRunId = runId }, aToken);
            Assert.Equal(200, (int)again["Status"]);
            Assert.Equal($"DagRun ID: '{runId}' doesn't exist", (string)again["Message"]);
        }

        [Fact]
        public void RemindPasswordChange_GivesTheUserAnUnreadNotification_ThatMarkAsReadTakesOutOfTheCount()
        {
            long userId = UniqueId();
            string aToken = HexToken(userId, 1);
            // Sent without an AToken, with the user id in the body; two reminders give two unread
            // notifications.
            Send(program.Client, HttpMethod.Post, "Notification/RemindPasswordChange", new { UserId = userId });
            Send(program.Client, HttpMethod.Post, "Notification/RemindPasswordChange", new { UserId = userId, MessageContent = "second" });
            try
            {
                Assert.Equal(2, (int)Send(program.Client, HttpMethod.Get, "Notification/GetUnreadNotificationCount", null, aToken)["Data"]);

                // limit=1 returns one item while TotalCount still counts both.
                JToken page = Send(program.Client, HttpMethod.Get, "Notification/GetNotificationList?limit=1&offset=0", null, aToken)["Data"];
                Assert.Equal(2, (int)page["TotalCount"]);
                JToken notification = Assert.Single(page["NotificationList"]);

                // MarkAsRead takes a list of ids with their read source; afterwards the unread
                // count goes from 2 to 1.
                Send(program.Client, HttpMethod.Post, "Notification/MarkAsRead", new[] { new { Id = (Guid)notification["Id"], NotificationReadSource = 1 } });
                Assert.Equal(1, (int)Send(program.Client, HttpMethod.Get, "Notification/GetUnreadNotificationCount", null, aToken)["Data"]);
                // limit=10 covers both notifications, so the marked one is certain to be in the
                // list.
                JToken read = Send(program.Client, HttpMethod.Get, "Notification/GetNotificationList?limit=10&offset=0", null, aToken)["Data"]["NotificationList"]
                    .Single(n => (Guid)n["Id"] == (Guid)notification["Id"]);
                Assert.Equal(1, (int)read["ReadStatus"]);
            }
            finally
            {
                using var db = new RetailCamControlPanelContext();
                // The messages are found through this user's links, so the links are read first
                // and removed before their messages.
                var links = db.NotificationUserLinks.Where(l => l.UserId == userId).ToList();
                var messageIds = links.Select(l => l.NotificationMessageId).ToList();
                db.NotificationUserLinks.RemoveRange(links);
                db.NotificationMessages.RemoveRange(db.NotificationMessages.Where(m => messageIds.Contains(m.Id)));
                db.SaveChanges();
            }
        }

        [Fact]
        public void GetUnreadNotificationCount_RefusesAMissingAToken()
        {
            // Sent directly instead of through Send, which would fail the test on the very refusal
            // checked here.
            var response = program.Client.GetAsync("Notification/GetUnreadNotificationCount").Result;
            Assert.False(response.IsSuccessStatusCode);
        }

        [Fact]
        public void SendMessage_PostsToTheGateway_AndResendMessageSendsTheStoredJobAgain()
        {
            string channel = Unique("#ch");
            // A unique channel keeps this test's entries apart in the gateway's record read below.
            JToken sent = Send(program.Client, HttpMethod.Post, "Message/SendMessage",
                new { MessageType = 1, Recipients = new[] { channel }, Subject = "S", Content = "hello" });
            Assert.True((bool)sent["IsSuccessful"], sent.ToString());
            Guid jobId = (Guid)sent["Data"];
            try
            {
                var kept = JArray.Parse(new HttpClient().GetStringAsync("http://localhost:8901/rocketchat/sent").Result);
                // The gateway text is the subject and content joined by a newline.
                Assert.Equal("S\nhello", (string)kept.Single(k => (string)k["body"]["channel"] == channel)["body"]["text"]);

                // The resend raises AttemptCount to 2 and keeps Status 1, the value the tests
                // treat as sent, and the channel then has two entries.
                Assert.True((bool)Send(program.Client, HttpMethod.Post, "Message/ResendMessage?MessageJobId=" + jobId)["IsSuccessful"]);
                using var db = new RetailCamControlPanelContext();
                var job = db.MessageJobs.Single(j => j.Id == jobId);
                Assert.Equal(2, job.AttemptCount);
                Assert.Equal(1, job.Status);
                Assert.Equal(2, JArray.Parse(new HttpClient().GetStringAsync("http://localhost:8901/rocketchat/sent").Result)
                    .Count(k => (string)k["body"]["channel"] == channel));
            }
            finally
            {
                using var db = new RetailCamControlPanelContext();
                db.MessageJobs.RemoveRange(db.MessageJobs.Where(j => j.Id == jobId));
                db.SaveChanges();
            }
        }

        [Fact]
        public void SendMessage_AGatewayRefusalMarksTheJobFailed()
        {
            // The gateway refuses this send, yet the job is still stored and its id returned in
            // Data, with Status 2 and the gateway's 400 in ErrorMessage.
            JToken sent = Send(program.Client, HttpMethod.Post, "Message/SendMessage", new { MessageType = 0, Recipients = new[] { "sub-1" }, Content = "no template" });
            Assert.False((bool)sent["IsSuccessful"]);
            Guid jobId = (Guid)sent["Data"];
            using var db = new RetailCamControlPanelContext();
            var job = db.MessageJobs.Single(j => j.Id == jobId);
            Assert.Equal(2, job.Status);
            Assert.Contains("400", job.ErrorMessage);
            db.MessageJobs.Remove(job);
            db.SaveChanges();
        }

        [Fact]
        public void BulkResentMessage_SendsAgainTheFailedJobsOfThePeriodOnly()
        {
            // A random day in a 3000-day span makes it unlikely that other jobs fall in the same
            // period.
            DateTime day = new DateTime(2001, 1, 1).AddDays(Random.Shared.Next(3000));
            string channel = Unique("#bulk");
            string request = JsonConvert.SerializeObject(new { MessageType = 1, Recipients = new[] { channel }, Content = "again" });
            var inside = new MessageJobs { Id = Guid.NewGuid(), MessageType = 1, Request = request, Status = 2, CreatedUtcDateTime = day.AddHours(1) };
            // inside is one hour into the day, between startDate and endDate, and outside is two
            // days on, past endDate, so Data counts 1 and only inside becomes Status 1.
            var outside = new MessageJobs { Id = Guid.NewGuid(), MessageType = 1, Request = request, Status = 2, CreatedUtcDateTime = day.AddDays(2) };
            using (var db = new RetailCamControlPanelContext())
            {
                db.MessageJobs.AddRange(inside, outside);
                db.SaveChanges();
            }
            try
            {
                JToken answer = Send(program.Client, HttpMethod.Post,
                    $"Message/BulkResentMessage?startDate={day:yyyy-MM-dd}&endDate={day.AddDays(1):yyyy-MM-dd}");
                Assert.True((bool)answer["IsSuccessful"], answer.ToString());
                Assert.Equal(1, (int)answer["Data"]);
                using var db = new RetailCamControlPanelContext();
                Assert.Equal(1, db.MessageJobs.Single(j => j.Id == inside.Id).Status);
                Assert.Equal(2, db.MessageJobs.Single(j => j.Id == outside.Id).Status);
            }
            finally
            {
                using var db = new RetailCamControlPanelContext();
                db.MessageJobs.RemoveRange(db.MessageJobs.Where(j => j.Id == inside.Id || j.Id == outside.Id));
                db.SaveChanges();
            }
        }

        /// <summary>
        /// Posts one small text file as uploadedFileCollection, and isGuidFilename asks for a Guid
        /// file name in place of note.txt.
        /// </summary>
        private HttpResponseMessage Upload(string saveDirectory, bool isGuidFilename)
        {
            var form = new MultipartFormDataContent();
            form.Add(new ByteArrayContent(Encoding.UTF8.GetBytes("file body")), "uploadedFileCollection", "note.txt");
            return program.Client.PostAsync($"Message/SaveUploadedMultipleFiles?saveDirectory={Uri.EscapeDataString(saveDirectory)}&isGuidFilename={isGuidFilename}", form).Result;
        }

        private List<string> Saved(HttpResponseMessage response)
        {
            Assert.True(response.IsSuccessStatusCode);
            // The body is a JSON list of the saved file paths.
            return JsonConvert.DeserializeObject<List<string>>(response.Content.ReadAsStringAsync().Result);
        }

        [Fact]
        public void SaveUploadedMultipleFiles_SavesUnderTheProgramRoot_AndRefusesAParentFolder()
        {
            string folder = Unique("upload");
            try
            {
                string saved = Assert.Single(Saved(Upload(folder + "/", false)));
                // The saved path is Root() plus saveDirectory joined with the file name, so
                // saveDirectory is taken relative to the program root.
                Assert.Equal(Path.Combine(Utility.Root() + folder + "/", "note.txt"), saved);
                Assert.Equal("file body", File.ReadAllText(saved));

                string guidNamed = Assert.Single(Saved(Upload(folder + "/", true)));
                Assert.True(Guid.TryParse(Path.GetFileNameWithoutExtension(guidNamed), out _));

                // This directory climbs two levels above the root; the call fails with 500, and no
                // folder appears at the resolved path.
                Assert.Equal(HttpStatusCode.InternalServerError, Upload(folder + "/../../" + folder, false).StatusCode);
                Assert.False(Directory.Exists(Path.GetFullPath(Utility.Root() + folder + "/../../" + folder)));
            }
            finally
            {
                // Removes the upload folder when the uploads created it.
                if (Directory.Exists(Utility.Root() + folder))
                {
                    Directory.Delete(Utility.Root() + folder, true);
                }
            }
        }

        [Theory]
        [InlineData("Asia/Singapore", null, 8)]
        [InlineData("Nowhere/Atlantis", "tmz+5", 5)] // a zone id no system knows: the branch's offset
        public void AddGroundTruthManualOccupancy_SendsTheValueInTheBranchTime_AndLogsIt(string timezone, string offset, int hours)
        {
            long companyId = UniqueId();
            // Asia/Singapore stays at UTC+8 all year, so that case expects a difference of 8
            // hours.
            var branch = new Ffbranches { CompanyId = companyId, BranchCode = "OC" + companyId, BranchName = "Occupancy site", Timezone = timezone, Offset = offset };
            using (var db = new RetailCamControlPanelContext())
            {
                db.Ffbranches.Add(branch);
                db.SaveChanges();
            }
            try
            {
                var request = new HttpRequestMessage(HttpMethod.Post, "Occupancy/AddGroundTruthManualOccupancy")
                {
                    Content = new StringContent(JsonConvert.SerializeObject(new { DataLevel = 2, DataID = branch.Id, peopleType = 2, Value = 17, BranchItBelongsTo = branch.Id }),
                        Encoding.UTF8, "application/json"),
                };
                // The request carries both the JWT of the Authorized client and an AToken naming
                // the new company.
                request.Headers.Add("AToken", HexToken(1, companyId));
                var client = program.Authorized();
                HttpResponseMessage response = client.SendAsync(request).Result;
                JObject answer = JObject.Parse(response.Content.ReadAsStringAsync().Result);
                Assert.True((bool)answer["IsSuccessful"], answer.ToString());

                // The message is found by this text, which holds the branch id.
                string topic = $"occupancy-data-branch-2-{branch.Id}";
                JObject data = JObject.Parse((string)WaitForMessage("PulsarMessages", "tortelio-liveoccupancydata", topic)["message"]);
                Assert.Equal("GROUND_TRUTH", (string)data["DataType"]);
                Assert.Equal(17, (int)data["InValue"]);
                DateTime utc = DateTime.Parse((string)data["UploadedUTCDateTime"]);
                // Local time must be UTC plus the branch's hours: 8 from the zone, or 5 from tmz+5
                // when the zone is unknown.
                Assert.Equal(utc.AddHours(hours), DateTime.Parse((string)data["UploadedLocalDateTime"]));

                using var db = new RetailCamControlPanelContext();
                // DataId is stored as text, hence the comparison with branch.Id.ToString().
                var log = db.OccupancyDataManualLogs.Single(l => l.DataId == branch.Id.ToString() && l.BranchId == branch.Id);
                Assert.True(log.Status);
                Assert.Equal(17, log.Value);
                db.OccupancyDataManualLogs.Remove(log);
                db.SaveChanges();
            }
            finally
            {
                using var db = new RetailCamControlPanelContext();
                db.Ffbranches.Remove(db.Ffbranches.Single(b => b.Id == branch.Id));
                db.SaveChanges();
            }
        }
    }
}
