/*
 * Drives the device-verification and global-verification HTTP endpoints of the running program
 * through the shared ProgramFixture client, plus a few direct calls on VerificationService and
 * GlobalVerificationController. Each test creates its own rows in two ways. Counters, profiles,
 * summaries and holidays go through the EF context, while VerificationView rows and ERP tuners go
 * in by raw SQL. It then calls an endpoint and asserts either the JSON Status or the change in a
 * count or chart cell. Global counts and charts are shared with other data, so assertions compare
 * values before and after, or read the cell at the test's own tagged x-axis label. Dispose deletes
 * everything carrying the per-instance tag or a recorded id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using DataManagerAPI.Controllers;
using DataManagerAPI.Databases;
using DataManagerAPI.Databases.RetailCamControlPanel;
using DataManagerAPI.ViewModels;
using FensaTix.Service;
using FensaTix.TORTELIOEnum;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace DataManagerAPI.Tests
{
    /// <summary>
    /// Device verification (Verification/…, AToken) and the global verification team's counts and charts
    /// (GlobalVerification/…, JWT) over HTTP against the running program. Each test writes rows of its own (serials,
    /// companies and tuners with a unique tag) and removes them again; counts are compared before and after.
    /// </summary>
    [Collection("Program")]
    public class VerificationTests : IDisposable
    {
        /// <summary>
        /// Shared fixture from the "Program" collection; its Client is the only way requests reach
        /// the program, so tests in that collection never run in parallel with each other.
        /// </summary>
        private readonly ProgramFixture program;
        /// <summary>
        /// xUnit builds a new instance for every test, so each test gets its own "VT" plus ten hex
        /// digits. Every serial, ServerGuid, profile name and tuner name starts with it, which lets
        /// Dispose find the test's rows with StartsWith or equality.
        /// </summary>
        private readonly string tag = "VT" + Guid.NewGuid().ToString("N").Substring(0, 10);
        /// <summary>
        /// ERP tuner ids inserted by Tuner; the JobRoleEmployees rows carry no tag, so Dispose can
        /// only find them through this list.
        /// </summary>
        private readonly List<long> tunerIds = new List<long>();
        /// <summary>
        /// Holiday rows carry no tag either, so their generated ids are kept here once SaveChanges
        /// has filled them in.
        /// </summary>
        private readonly List<long> holidayIds = new List<long>();

        public VerificationTests(ProgramFixture program)
        {
            this.program = program;
        }

        /// <summary>
        /// Runs after each test, even a failed one, and removes the tagged rows from every table
        /// the helpers write to. The EF removals are batched into one SaveChanges. The
        /// VerificationView and ERP rows were inserted by raw SQL and are deleted the same way
        /// afterwards.
        /// </summary>
        public void Dispose()
        {
            using var db = new RetailCamControlPanelContext();
            db.CounterHealthChecks.RemoveRange(db.CounterHealthChecks.Where(w => w.ServerGuid == tag));
            db.DeviceVerificationDetails.RemoveRange(db.DeviceVerificationDetails.Where(w => w.Serial.StartsWith(tag)));
            db.DeviceProfileDetails.RemoveRange(db.DeviceProfileDetails.Where(w => w.DeviceSerial.StartsWith(tag)));
            db.DeviceProfiles.RemoveRange(db.DeviceProfiles.Where(w => w.ProfileName.StartsWith(tag)));
            db.SiteDiscrepancySummaries.RemoveRange(db.SiteDiscrepancySummaries.Where(w => w.ServerGuid == tag));
            db.PublicHolidayConfigurations.RemoveRange(db.PublicHolidayConfigurations.Where(w => holidayIds.Contains(w.Id)));
            db.SaveChanges();
            // The LIKE pattern is the tag followed by %, matching every serial built by Serial().
            Sql(RccpConnection, "DELETE FROM VerificationView WHERE Serial LIKE @tag", ("@tag", tag + "%"));
            // Deletes one ERP row per recorded id; an empty list leaves the ERP database
            // untouched.
            foreach (long id in tunerIds)
            {
                Sql(OdooConnection, "DELETE FROM JobRoleEmployees WHERE OdooUserId = @id", ("@id", id));
            }
        }

        /// <summary>
        /// Resolved through DBConnection on every use, so raw SQL reaches the same database that
        /// the context and the program use.
        /// </summary>
        private static string RccpConnection => DBConnection.Connect("RetailCamControlPanelDF");
        /// <summary>
        /// Fixed connection to the local ERP database that holds the tuners (JobRoleEmployees) read
        /// by the assignee and tuner-chart endpoints.
        /// </summary>
        private const string OdooConnection = "Server=127.0.0.1;Database=odoo;Uid=dbuser;Pwd=DataManager-Sample-1";

        /// <summary>
        /// Thin wrapper so each statement is written with named parameters as (name, value) tuples
        /// instead of string concatenation.
        /// </summary>
        private static void Sql(string connectionString, string sql, params (string, object)[] parameters)
        {
            TestDatabase.Run(connectionString, sql, parameters);
        }

        // ---- rows ----

        private string Serial(string suffix) => tag + suffix;

        /// <summary>
        /// Inserts one counter and returns it after SaveChanges. CompanySerial equals Serial
        /// because UpdateAssignee is checked by CompanySerial, and ServerGuid is the tag so Dispose
        /// removes it. A null tunerId and tuner mean an unassigned counter.
        /// </summary>
        private CounterHealthChecks Counter(string serial, int auditStage, long? tunerId = null, string tuner = null, DateTime? allocation = null)
        {
            var counter = new CounterHealthChecks
            {
                ServerGuid = tag, Serial = serial, CompanySerial = serial, BranchId = 1, AuditStage = auditStage,
                VerificationTunerOdooUserId = tunerId, VerificationTuner = tuner, AllocationDateTime = allocation
            };
            using var db = new RetailCamControlPanelContext();
            db.CounterHealthChecks.Add(counter);
            db.SaveChanges();
            return counter;
        }

        /// <summary>
        /// Inserts one VerificationView row by SQL. Optional arguments default to a plain
        /// verification row: allocated a day ago, a reverify date far in the past, and zero
        /// reverify start and frequency. Tests turn a row into a reverification by giving
        /// reverifyStart and reverifications values above zero.
        /// </summary>
        private void View(string code, string serial, int auditStage = 1, DateTime? allocation = null, DateTime? reverify = null, long reverifyStart = 0,
            int reverifications = 0, string company = null, string slaGroup = null, string tuner = null, long tunerId = 0, DateTime? stageUpdate = null)
        {
            // The allocation default is computed at call time (now minus one day), so a defaulted
            // row always lands in the youngest SLA bucket and in yesterday's chart column.
            Sql(RccpConnection,
                "INSERT INTO VerificationView (VrMetricCode, Auditstage, Serial, Allocationdatetime, Reverifydatetime, VerificationTuner, VerificationTunerOdooUserId, " +
                "ReverifyStartTimestamp, ReverificationFrequency, CompanyName, DeviceAccuracyAuditStageUpdateDateTime, Slagroup) " +
                "VALUES (@code, @stage, @serial, @allocation, @reverify, @tuner, @tunerId, @reverifyStart, @reverifications, @company, @stageUpdate, @sla)",
                ("@code", code), ("@stage", auditStage), ("@serial", serial), ("@allocation", allocation ?? DateTime.Now.AddDays(-1)),
                ("@reverify", reverify ?? new DateTime(2000, 1, 1)), ("@tuner", tuner), ("@tunerId", tunerId), ("@reverifyStart", reverifyStart),
                ("@reverifications", reverifications), ("@company", company), ("@stageUpdate", stageUpdate), ("@sla", slaGroup));
        }

        /// <summary>
        /// Adds an ERP employee with the given target and active flag, with job and department ids
        /// fixed at 2 and not a manager. It returns the id that the tests pass as AssigneeId or as
        /// VerificationTunerOdooUserId.
        /// </summary>
        private long Tuner(string name, int target, bool active = true)
        {
            // Random id from 800,000,000 to 899,999,999, a range above ordinary employee ids;
            // GetNumOfTuner uses the 900,000,000 range for its own.
            long id = 800000000L + Random.Shared.Next(100000000);
            Sql(OdooConnection, "INSERT INTO JobRoleEmployees (OdooUserId, Name, JobId, DepartmentId, IsManager, Active, Target) VALUES (@id, @name, 2, 2, 0, @active, @target)",
                ("@id", id), ("@name", name), ("@active", active), ("@target", target));
            tunerIds.Add(id);
            return id;
        }

        // ---- calls ----

        private static string AToken(string role = "admin")
        {
            // Fixed admin-style identity; only Role varies, which is what the
            // AggregateSiteDiscrepancySummaries test uses to tell admin from superadmin.
            var token = new AccessToken { UserID = 7, UserName = "verifier", Role = role, CompanyID = 1, ServerGUID = "verification-test-server" };
            // The token is the JSON of AccessToken encoded as UTF-16 bytes and then as hex, so
            // each JSON character becomes four hex digits; the program must reverse exactly this
            // encoding.
            return Convert.ToHexString(Encoding.Unicode.GetBytes(JsonConvert.SerializeObject(token)));
        }

        /// <summary>
        /// Builds one request with any mix of JSON body, AToken header, InternalToken header and
        /// bearer JWT, sends it, and parses the reply. A GET can carry a body too, which the
        /// GlobalVerification calls rely on.
        /// </summary>
        private JToken Send(HttpMethod method, string url, object body = null, string aToken = null, string internalToken = null, bool jwt = false)
        {
            var request = new HttpRequestMessage(method, url);
            if (body != null) request.Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
            if (aToken != null) request.Headers.Add("AToken", aToken);
            if (internalToken != null) request.Headers.Add("InternalToken", internalToken);
            if (jwt) request.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", ProgramFixture.Jwt());
            // Blocks on .Result because the tests are synchronous.
            var response = program.Client.SendAsync(request).Result;
            string text = response.Content.ReadAsStringAsync().Result;
            // Only transport success is asserted here; refusals such as 400, 401, 404 and 500
            // arrive inside the JSON as "Status", which the tests read themselves.
            Assert.True(response.IsSuccessStatusCode, response.StatusCode + " " + text);
            return JToken.Parse(text);
        }

        /// <summary>
        /// Verification updates sign with the default admin AToken unless another token is given.
        /// </summary>
        private JToken Post(string url, object body = null, string aToken = null) => Send(HttpMethod.Post, url, body, aToken ?? AToken());

        /// <summary>
        /// GlobalVerification actions are GET requests with a JWT. When the reply is a JSON object
        /// it is taken as an envelope whose Status must be 200, and its Data is returned. Any other
        /// reply, such as a bare number, is returned unchanged.
        /// </summary>
        private JToken Global(string action, object body = null)
        {
            JToken answer = Send(HttpMethod.Get, "GlobalVerification/" + action, body, jwt: true);
            if (answer is JObject envelope)
            {
                Assert.True(envelope["Status"].Value<int>() == 200, envelope.ToString());
                return envelope["Data"];
            }
            return answer;
        }

        /// <summary>
        /// Reads the verification details row the endpoints create or update; null means the
        /// endpoint wrote nothing for that serial.
        /// </summary>
        private DeviceVerificationDetails Details(string serial)
        {
            using var db = new RetailCamControlPanelContext();
            return db.DeviceVerificationDetails.FirstOrDefault(w => w.Serial == serial);
        }

        /// <summary>
        /// The weekdays before today, latest first, as the five-day charts take them (no holidays of the test's own).
        /// </summary>
        private static DateTime LastWeekday()
        {
            // Starts from yesterday and steps back over weekend days; on a Monday, yesterday is
            // Sunday, then Saturday, so the result is last Friday.
            DateTime day = DateTime.Today.AddDays(-1);
            while (day.DayOfWeek == DayOfWeek.Saturday || day.DayOfWeek == DayOfWeek.Sunday) day = day.AddDays(-1);
            return day;
        }

        // ---- Verification/… ----

        [Fact]
        public void UpdateWorkspaceStatus_SetsTheGivenFieldsAndKeepsTheOthers()
        {
            // Two partial updates in a row: the second sends only Readiness, and the assertions
            // show Qualification from the first survives.
            string serial = Serial("WS");
            Counter(serial, 1);
            Assert.Equal(200, Post($"Verification/UpdateWorkspaceStatus?deviceSerial={serial}", new { Qualification = 2 })["Status"].Value<int>());
            Assert.Equal(200, Post($"Verification/UpdateWorkspaceStatus?deviceSerial={serial}", new { Readiness = 1 })["Status"].Value<int>());
            var details = Details(serial);
            Assert.Equal(2, details.Qualification);
            Assert.Equal(1, details.Readiness);
        }

        [Fact]
        public void VerificationUpdates_AnswerNotFoundForADeviceNotUnderVerification_AndDoNothingWithoutAToken()
        {
            // No counter exists for this serial yet, so the first call is refused with 404.
            string serial = Serial("NO");
            Assert.Equal(404, Post($"Verification/UpdateAuditStage?deviceSerial={serial}&auditStage=1")["Status"].Value<int>());
            Counter(serial, 1);
            // Without an AToken the reply still says 200, yet Details stays null, so an unsigned
            // request changes nothing.
            JToken answer = Send(HttpMethod.Post, $"Verification/UpdateAuditStage?deviceSerial={serial}&auditStage=1");
            Assert.Equal(200, answer["Status"].Value<int>());
            Assert.Null(Details(serial));
        }

        [Fact]
        public void UpdateAuditStage_MovesOnlyToAStageThePresentStageAllows()
        {
            // From stage 1, TuningStart is refused until VerifyStart has been taken. SiteCertified
            // is not a next step from VerifyStart, and 99 is not a stage at all. After
            // VerifyStart, TuningStart is accepted, and the update time is set along with the
            // stage.
            string serial = Serial("AS");
            Counter(serial, 1);
            Assert.Equal(400, Post($"Verification/UpdateAuditStage?deviceSerial={serial}&auditStage={(int)VerificationAuditStage.TuningStart}")["Status"].Value<int>());
            Assert.Equal(200, Post($"Verification/UpdateAuditStage?deviceSerial={serial}&auditStage={(int)VerificationAuditStage.VerifyStart}")["Status"].Value<int>());
            Assert.Equal(400, Post($"Verification/UpdateAuditStage?deviceSerial={serial}&auditStage={(int)VerificationAuditStage.SiteCertified}")["Status"].Value<int>());
            Assert.Equal(400, Post($"Verification/UpdateAuditStage?deviceSerial={serial}&auditStage=99")["Status"].Value<int>());
            Assert.Equal(200, Post($"Verification/UpdateAuditStage?deviceSerial={serial}&auditStage={(int)VerificationAuditStage.TuningStart}")["Status"].Value<int>());
            var details = Details(serial);
            Assert.Equal((int)VerificationAuditStage.TuningStart, details.AuditStage);
            Assert.NotNull(details.AuditStageUpdateDateTime);
        }

        [Fact]
        public void UpdateTuningStatus_TakesOnlyTuningStages()
        {
            string serial = Serial("TS");
            Counter(serial, 1);
            // Puts the device into TuningStart first, since tuning status only applies once tuning
            // has begun; the returns of these set-up posts are not checked.
            Post($"Verification/UpdateAuditStage?deviceSerial={serial}&auditStage={(int)VerificationAuditStage.VerifyStart}");
            Post($"Verification/UpdateAuditStage?deviceSerial={serial}&auditStage={(int)VerificationAuditStage.TuningStart}");
            // AuditCompleted is a stage but not a tuning stage, so UpdateTuningStatus answers 400
            // and only TuningInProgress is taken.
            Assert.Equal(400, Post($"Verification/UpdateTuningStatus?deviceSerial={serial}", new { TuningStage = (int)VerificationAuditStage.AuditCompleted })["Status"].Value<int>());
            Assert.Equal(200, Post($"Verification/UpdateTuningStatus?deviceSerial={serial}", new { TuningStage = (int)VerificationAuditStage.TuningInProgress })["Status"].Value<int>());
            Assert.Equal((int)VerificationAuditStage.TuningInProgress, Details(serial).AuditStage);
        }

        [Fact]
        public void UpdateDeviceProfileDetails_ReplacesTheDeviceProfiles()
        {
            string serial = Serial("DP");
            Counter(serial, 1);
            // The first list holds 3 twice. After the second post only 5 and 7 remain, which shows
            // the set is replaced rather than added to, and that ids are stored as strings.
            Assert.Equal(200, Post($"Verification/UpdateDeviceProfileDetails?deviceSerial={serial}", new[] { 3, 5, 3 })["Status"].Value<int>());
            Assert.Equal(200, Post($"Verification/UpdateDeviceProfileDetails?deviceSerial={serial}", new[] { 5, 7 })["Status"].Value<int>());
            using var db = new RetailCamControlPanelContext();
            var profiles = db.DeviceProfileDetails.Where(w => w.DeviceSerial == serial).Select(s => s.DeviceProfileId).OrderBy(o => o).ToList();
            Assert.Equal(new[] { "5", "7" }, profiles);
        }

        [Fact]
        public void UpdateAssignee_GivesTheCountersToAnActiveTunerOfTheErpOnly()
        {
            string serial = Serial("AG");
            Counter(serial, 1);
            // One active and one inactive ERP tuner with the same target; only the active one may
            // receive the counter.
            long active = Tuner(tag + " Active", 5);
            long inactive = Tuner(tag + " Gone", 5, active: false);
            Assert.Equal(400, Post($"Verification/UpdateAssignee?deviceSerial={serial}&AssigneeId={inactive}")["Status"].Value<int>());
            Assert.Equal(200, Post($"Verification/UpdateAssignee?deviceSerial={serial}&AssigneeId={active}")["Status"].Value<int>());
            using var db = new RetailCamControlPanelContext();
            var counter = db.CounterHealthChecks.Single(w => w.CompanySerial == serial);
            // The counter takes both the tuner's ERP id and the name from the ERP row.
            Assert.Equal(active, counter.VerificationTunerOdooUserId);
            Assert.Equal(tag + " Active", counter.VerificationTuner);
        }

        [Fact]
        public void UpdateDeviceVerificationDetailTuningEndDateTime_SetsTheEndOfAKnownDevice()
        {
            string serial = Serial("TE");
            Counter(serial, 1);
            // The timestamp has no zone and is compared as the same local DateTime after the round
            // trip.
            string url = $"Verification/UpdateDeviceVerificationDetailTuningEndDateTime?deviceSerial={serial}&TuningEndDateTime=2030-01-02T03:04:05";
            // Before VerifyStart no details row exists, and the endpoint answers 500 even with a
            // valid token.
            Assert.Equal(500, Send(HttpMethod.Post, url, aToken: AToken())["Status"].Value<int>());
            Post($"Verification/UpdateAuditStage?deviceSerial={serial}&auditStage={(int)VerificationAuditStage.VerifyStart}");
            // Once the row exists, a missing AToken gives 401, and only the signed call sets
            // TuningEndDateTime.
            Assert.Equal(401, Send(HttpMethod.Post, url)["Status"].Value<int>());
            Assert.Equal(200, Send(HttpMethod.Post, url, aToken: AToken())["Status"].Value<int>());
            Assert.Equal(new DateTime(2030, 1, 2, 3, 4, 5), Details(serial).TuningEndDateTime);
        }

        [Fact]
        public void GetNextAuditStageOptions_AnswersTheStagesOfTheGivenStage_WithAnAToken()
        {
            // The serial has no rows; the answer depends only on the current stage given.
            string url = $"Verification/GetNextAuditStageOptions?currentAuditStage={(int)VerificationAuditStage.AuditCompleted}&deviceSerial={Serial("NS")}";
            var options = Send(HttpMethod.Get, url, aToken: AToken()).ToObject<List<VerificationAuditStage>>();
            Assert.Equal(new[] { VerificationAuditStage.QcCompleted, VerificationAuditStage.QcRejected }, options);
            // Without an AToken the endpoint answers an empty array rather than an error status.
            Assert.Empty(Send(HttpMethod.Get, url));
        }

        [Fact]
        public void NextAuditStageOptions_LeadEveryStageOnAndBackToVerificationAfterCertification()
        {
            // Built directly, without the HTTP pipeline; the stage table needs no connection for
            // these calls.
            var service = new VerificationService("any", null);
            // Every stage must have at least one next stage and must never list itself, so no
            // stage is a dead end or a loop on itself.
            foreach (VerificationAuditStage stage in Enum.GetValues(typeof(VerificationAuditStage)))
            {
                var options = service.GetNextAuditStageOptions(stage);
                Assert.NotEmpty(options);
                Assert.DoesNotContain(stage, options);
            }
            // Certification and QC rejection are the two stages that lead back: certification to
            // verification, rejection to tuning.
            Assert.Equal(new[] { VerificationAuditStage.VerifyStart }, service.GetNextAuditStageOptions(VerificationAuditStage.SiteCertified));
            Assert.Equal(new[] { VerificationAuditStage.TuningStart }, service.GetNextAuditStageOptions(VerificationAuditStage.QcRejected));
        }

        [Fact]
        public void AggregateSiteDiscrepancySummaries_AddsUpPerRegionAndOverall_ForSuperadminOrTheInternalToken()
        {
            // A random day between 2090 and about 2098, so no real summary rows share the date and
            // the totals below come only from these four rows.
            var date = new DateTime(2090, 1, 1).AddDays(Random.Shared.Next(3000));
            using (var db = new RetailCamControlPanelContext())
            {
                // The fourth row is on the next day and must be left out. The asserted values fit
                // a discrepancy of (in − out) / in × 100. Asia: (200 − 190) / 200 × 100 = 5.
                // Europe: (50 − 60) / 50 × 100 = −20. Overall: (250 − 250) / 250 × 100 = 0, over 3
                // sites.
                db.SiteDiscrepancySummaries.AddRange(
                    new SiteDiscrepancySummaries { ServerGuid = tag, BranchId = 1, Region = "Asia", Date = date, InCount = 100, OutCount = 90 },
                    new SiteDiscrepancySummaries { ServerGuid = tag, BranchId = 2, Region = "Asia", Date = date, InCount = 100, OutCount = 100 },
                    new SiteDiscrepancySummaries { ServerGuid = tag, BranchId = 3, Region = "Europe", Date = date, InCount = 50, OutCount = 60 },
                    new SiteDiscrepancySummaries { ServerGuid = tag, BranchId = 4, Region = "Europe", Date = date.AddDays(1), InCount = 1, OutCount = 1 });
                db.SaveChanges();
            }
            var body = new { Date = date.ToString("yyyy-MM-dd") };
            const string url = "Verification/AggregateSiteDiscrepancySummaries";

            // Access checks come in order: no token gives 401, an admin AToken also gives 401, and
            // a superadmin with a body lacking Date gives 400.
            Assert.Equal(401, Send(HttpMethod.Post, url, body)["Status"].Value<int>());
            Assert.Equal(401, Send(HttpMethod.Post, url, body, aToken: AToken("admin"))["Status"].Value<int>());
            Assert.Equal(400, Send(HttpMethod.Post, url, new { Day = "x" }, aToken: AToken("superadmin"))["Status"].Value<int>());
            Assert.Equal(200, Send(HttpMethod.Post, url, body, aToken: AToken("superadmin"))["Status"].Value<int>());

            // The InternalToken header alone, with no AToken, is also let through; this is the
            // reply whose data is checked.
            JToken data = Send(HttpMethod.Post, url, body, internalToken: "INTERNAL_TOKEN_PLACEHOLDER")["Data"];
            var regional = data["RegionalDiscrepancySummary"].ToObject<List<SiteDiscrepancySummaryVM>>();
            // Regions come out sorted by name, each with its own site count.
            Assert.Equal(new[] { "Asia", "Europe" }, regional.Select(s => s.Region));
            Assert.Equal(2, regional[0].SiteCount);
            Assert.Equal(5, regional[0].Discrepancy);
            Assert.Equal(-20, regional[1].Discrepancy);
            var global = data["GlobalDiscrepancySummary"].ToObject<List<SiteDiscrepancySummaryVM>>().Single();
            Assert.Equal(3, global.SiteCount);
            Assert.Equal(250, global.InCount);
            Assert.Equal(250, global.OutCount);
            Assert.Equal(0, global.Discrepancy);
        }

        // ---- GlobalVerification/… counts ----

        [Theory]
        [InlineData("Certified", 8, false, 2)]
        [InlineData("ResellerToTune", 6, false, 2)]
        [InlineData("NoNeedToTune", 7, false, 2)]
        [InlineData("Unassign", 1, false, 2)]
        [InlineData("TicketRaised", 5, true, 2)]
        [InlineData("PendingCertification", 3, true, 2)]
        [InlineData("PendingActionFromOtherTeam", 6, true, 2)]
        public void Counts_CountTheCountersOfTheirStage(string action, int auditStage, bool assigned, int added)
        {
            // Each row of the theory adds `added` counters at the action's stage, assigned or not
            // as the action needs. It also adds one assigned counter at a different stage (8, or 7
            // when the stage is 8), which must not be counted.
            int before = Global(action).Value<int>();
            for (int i = 0; i < added; i++)
            {
                Counter(Serial(action + i), auditStage, assigned ? 11 : null, assigned ? "Tuner" : null);
            }
            Counter(Serial(action + "Other"), auditStage == 8 ? 7 : 8, 11, "Tuner");
            Assert.Equal(before + added, Global(action).Value<int>());
        }

        [Fact]
        public void Unassign_LeavesOutCompletedCountersAndAssignedOnes()
        {
            // U1 is at stage 8 and U2 has a tuner name, so both are excluded. U3 has a tuner id
            // but a null name and still counts as unassigned, so the expected +1 treats a counter
            // as assigned by its tuner name.
            int before = Global("Unassign").Value<int>();
            Counter(Serial("U1"), 8);
            Counter(Serial("U2"), 2, 11, "Tuner");
            Counter(Serial("U3"), 2, 11, null);
            Assert.Equal(before + 1, Global("Unassign").Value<int>());
        }

        [Fact]
        public void PendingTuning_CountsNewFirstAndSecondLineTuningOfAssignedCounters()
        {
            // Stages 1, 2 and 4 count when a tuner is set; P1U is at stage 1 with no tuner and is
            // left out, giving +3.
            int before = Global("PendingTuning").Value<int>();
            Counter(Serial("P1"), 1, 11, "Tuner");
            Counter(Serial("P2"), 2, 11, "Tuner");
            Counter(Serial("P4"), 4, 11, "Tuner");
            Counter(Serial("P1U"), 1);
            Assert.Equal(before + 3, Global("PendingTuning").Value<int>());
        }

        [Fact]
        public void GetNumOfTuner_CountsEachTunerOnce()
        {
            int before = Global("GetNumOfTuner").Value<int>();
            // A fresh id in the 900,000,000 range that no other counter uses, so its two counters
            // raise the distinct tuner count by exactly one.
            long tuner = 900000000L + Random.Shared.Next(100000000);
            Counter(Serial("N1"), 2, tuner, "Tuner");
            Counter(Serial("N2"), 3, tuner, "Tuner");
            Assert.Equal(before + 1, Global("GetNumOfTuner").Value<int>());
        }

        [Fact]
        public void AllocatedCounters_CountsTheAllocatedRowsOfTheView()
        {
            // Only VR15 rows count as allocated; the VR14 row adds nothing, giving +2.
            int before = Global("AllocatedCounters").Value<int>();
            View("VR15", Serial("A1"));
            View("VR15", Serial("A2"));
            View("VR14", Serial("A3"));
            Assert.Equal(before + 2, Global("AllocatedCounters").Value<int>());
        }

        [Fact]
        public void LastFiveDays_CountRowsTunedOnTheLastFiveWeekdays_AndSkipPublicHolidays()
        {
            DateTime lastWeekday = LastWeekday();
            // The rows travel in the request body, so the count is worked out on them alone and
            // not on stored data. F1 falls on the last weekday, F2 a month ago, and F3 has no
            // stage time, so only F1 is counted.
            var rows = new[]
            {
                new VerificationView { Serial = Serial("F1"), DeviceAccuracyAuditStageUpdateDateTime = lastWeekday.AddHours(15) },
                new VerificationView { Serial = Serial("F2"), DeviceAccuracyAuditStageUpdateDateTime = DateTime.Today.AddDays(-30) },
                new VerificationView { Serial = Serial("F3") },
            };
            Assert.Equal(1, Global("GetLastFiveDaysTuned", rows).Value<int>());
            Assert.Equal(1, Global("GetLastFiveDaysCertified", rows).Value<int>());
            // The holiday check runs only when the last weekday is in the current year, so on the
            // first days of January it is skipped. Marking that day as a holiday for company 1
            // leaves F1 outside the five counted days, and the tuned count drops to 0.
            if (lastWeekday.Year == DateTime.Today.Year)
            {
                using var db = new RetailCamControlPanelContext();
                var holiday = new PublicHolidayConfigurations { CompanyId = 1, PublicHolidayDateTime = lastWeekday };
                db.PublicHolidayConfigurations.Add(holiday);
                db.SaveChanges();
                holidayIds.Add(holiday.Id);
                Assert.Equal(0, Global("GetLastFiveDaysTuned", rows).Value<int>());
            }
        }

        // ---- GlobalVerification/… charts ----

        [Fact]
        public void GetLast30DaysVerificationReverificationWithStages_CountsEachDayPerStageAndKind()
        {
            // The chart always has 18 series, in pairs per metric code of Verification then
            // Reverification, each with 30 daily points.
            var before = Global("GetLast30DaysVerificationReverificationWithStages").ToObject<List<GraphData>>();
            Assert.Equal(18, before.Count);
            // D1 is allocated three days ago, which is index 27 when index 0 is 30 days ago. D2
            // was allocated 40 days ago, outside the window, but reverified two days ago (index
            // 28) with reverification values above zero. D3 is allocated today, and the sums show
            // today is not among the 30 days.
            View("VR03", Serial("D1"), allocation: DateTime.Today.AddDays(-3).AddHours(10));
            View("VR03", Serial("D2"), allocation: DateTime.Today.AddDays(-40), reverify: DateTime.Today.AddDays(-2).AddHours(9), reverifyStart: 5, reverifications: 1);
            View("VR03", Serial("D3"), allocation: DateTime.Today.AddHours(1));
            var after = Global("GetLast30DaysVerificationReverificationWithStages").ToObject<List<GraphData>>();
            // Series 4 and 5 are "#2 First Line Tuning" (VR03), Verification then Reverification; day 0 is 30 days ago.
            Assert.Equal("#2 First Line Tuning", after[4].Name);
            Assert.Equal("Reverification", after[5].Stack);
            Assert.Equal(30, after[4].Data.Count);
            Assert.Equal(before[4].Data[27] + 1, after[4].Data[27]);
            Assert.Equal(before[5].Data[28] + 1, after[5].Data[28]);
            // Each series grows by exactly one in total, so D2 adds nothing to Verification and D3
            // adds nothing anywhere.
            Assert.Equal(before[4].Data.Sum() + 1, after[4].Data.Sum());
            Assert.Equal(before[5].Data.Sum() + 1, after[5].Data.Sum());
        }

        [Fact]
        public void Top10CompaniesWithMostUncertifiedCountersWithSLA_StacksTheSlaBandsPerCompany()
        {
            // A tagged company name, so its column can be found among real companies.
            string company = tag + " Retail";
            // Thirty N1 rows give the company a large uncertified total so it can reach the top
            // ten; N2 and N3 then add 1 and 2.
            for (int i = 0; i < 30; i++) View("VR14", Serial("C" + i), company: company, slaGroup: "N1");
            View("VR14", Serial("CN2"), company: company, slaGroup: "N2");
            View("VR14", Serial("CN3a"), company: company, slaGroup: "N3");
            View("VR14", Serial("CN3b"), company: company, slaGroup: "N3");
            var chart = Global("Top10CompaniesWithMostUncertifiedCountersWithSLA").ToObject<GraphDataWithXAxis>();
            int at = chart.xAxis.IndexOf(company);
            Assert.True(at >= 0, string.Join(",", chart.xAxis));
            // Bands run oldest first. N3 rows land in "> 7 days" (2), N2 in "4 - 7 days" (1), and
            // N1 in "<= 3 days" (30).
            Assert.Equal(new[] { "> 7 days", "4 - 7 days", "<= 3 days" }, chart.Data.Select(s => s.Name));
            Assert.Equal(2, chart.Data[0].Data[at]);
            Assert.Equal(1, chart.Data[1].Data[at]);
            Assert.Equal(30, chart.Data[2].Data[at]);
        }

        [Fact]
        public void GetUncompletedCountersBySLA_BucketsTheAgeOfEachStagesCounters()
        {
            // The deltas against the earlier chart cancel out rows that other data already
            // contributes.
            var before = Global("GetUncompletedCountersBySLA").ToObject<GraphDataWithXAxis>();
            // S1 (1 day), S2 (5 days) and S3 (9 days) add one each to the three verification
            // buckets. S4 is 9 days old and flagged as a reverification, so it adds only to the
            // last reverification bucket.
            View("VR04", Serial("S1"), allocation: DateTime.Now.AddDays(-1));
            View("VR04", Serial("S2"), allocation: DateTime.Now.AddDays(-5));
            View("VR04", Serial("S3"), allocation: DateTime.Now.AddDays(-9));
            View("VR04", Serial("S4"), allocation: DateTime.Now.AddDays(-9), reverifyStart: 1, reverifications: 1);
            var after = Global("GetUncompletedCountersBySLA").ToObject<GraphDataWithXAxis>();
            Assert.Equal(12, after.Data.Count);
            Assert.Equal(new[] { "Within 3 days", "4-7 days", "> 7 days" }, after.xAxis);
            // Series 6 and 7: "#2 Second Line Tuning" (VR04), Verification then Reverification.
            Assert.Equal(new[] { 1, 1, 1 }, after.Data[6].Data.Zip(before.Data[6].Data, (a, b) => a - b));
            Assert.Equal(new[] { 0, 0, 1 }, after.Data[7].Data.Zip(before.Data[7].Data, (a, b) => a - b));
        }

        [Fact]
        public void SlaBuckets_AreUnderFourDaysFourToUnderEightAndEightOrMore()
        {
            // Helpers called directly on the controller; GroupData ages rows by Allocationdatetime
            // against now.
            var controller = new GlobalVerificationController(new RetailCamControlPanelContext());
            // Ages 0.5 and 3.9 go in bucket 1, 4.1 and 7.9 in bucket 2, 8.1 and 30 in bucket 3,
            // which gives [2, 2, 2].
            var rows = new[] { 0.5, 3.9, 4.1, 7.9, 8.1, 30 }.Select(d => new VerificationView { Allocationdatetime = DateTime.Now.AddDays(-d) }).ToList();
            Assert.Equal(new[] { 2, 2, 2 }, controller.GroupData(rows));
            // Filling from three days ago gives one entry per day up to yesterday: days −3, −2 and
            // −1 become [0, 4, 0], with the single given value placed at day −2.
            var days = controller.InsertEmptyData(DateTime.Today.AddDays(-3), new List<EmptyData> { new EmptyData { DateTime = DateTime.Today.AddDays(-2), Data = 4 } });
            Assert.Equal(new[] { 0, 4, 0 }, days);
        }

        [Fact]
        public void Last5DaysTunedCountersbyTuner_CountsActiveTunersWithTheirTargets()
        {
            string name = tag + " Tuner";
            // Both tuners have target 6; the inactive one must not appear on the x-axis at all.
            long tuner = Tuner(name, 6);
            long gone = Tuner(tag + " Left", 6, active: false);
            DateTime tuned = LastWeekday().AddHours(11);
            // T4 is 20 days old and T5 belongs to the inactive tuner, so only T1, T2 and T3 count.
            // Together they give one in each of the first three series: completed and tuned for
            // VR11, then completed for VR12.
            View("VR11", Serial("T1"), auditStage: 3, tunerId: tuner, stageUpdate: tuned);
            View("VR11", Serial("T2"), auditStage: 8, tunerId: tuner, stageUpdate: tuned);
            View("VR12", Serial("T3"), auditStage: 8, tunerId: tuner, stageUpdate: tuned);
            View("VR12", Serial("T4"), auditStage: 8, tunerId: tuner, stageUpdate: DateTime.Today.AddDays(-20));
            View("VR11", Serial("T5"), auditStage: 3, tunerId: gone, stageUpdate: tuned);
            var chart = Global("Last5DaysTunedCountersbyTuner").ToObject<TargetGraphDataWithXAxis>();
            int at = chart.xAxis.IndexOf(name);
            Assert.True(at >= 0);
            Assert.DoesNotContain(tag + " Left", chart.xAxis);
            Assert.Equal(new[] { "Completed", "Tuned", "Completed", "Tuned" }, chart.Data.Select(s => s.Name));
            Assert.Equal(new[] { 1, 1, 1, 0 }, chart.Data.Select(s => s.Data[at]));
            // Each series carries the tuner's ERP target at the tuner's column.
            Assert.All(chart.Data, s => Assert.Equal(6, s.Target[at]));
        }

        [Fact]
        public void OutstandingCountersByTuner_SplitsEachTunersCountersBySlaAndKind()
        {
            string name = tag + " Outstanding";
            long tuner = Tuner(name, 3);
            // O1 is tied to the tuner only by id, while O2 and O3 carry only the name with tunerId
            // left at 0. All three show up in the tuner's column, so a row is matched by either id
            // or name.
            View("VR14", Serial("O1"), slaGroup: "N1", tunerId: tuner);
            View("VR14", Serial("O2"), slaGroup: "N3", tuner: name);
            View("VR14", Serial("O3"), slaGroup: "N3", tuner: name, reverifyStart: 3, reverifications: 2);
            var chart = Global("OutstandingCountersByTuner").ToObject<GraphDataWithXAxis>();
            int at = chart.xAxis.IndexOf(name);
            Assert.True(at >= 0);
            // Six series in all, with one row in each of the three slots for N1, N3 and N3
            // reverification.
            Assert.Equal(new[] { 1, 0, 1, 1, 0, 0 }, chart.Data.Select(s => s.Data[at]));
        }

        private string Profile(int category)
        {
            // Random key from 700000 to 799999. The profile name carries the tag and the key, so
            // it is both the chart's x-axis label and the handle Dispose uses.
            string key = (700000 + Random.Shared.Next(100000)).ToString();
            using var db = new RetailCamControlPanelContext();
            db.DeviceProfiles.Add(new DeviceProfiles { ProfileKey = key, ProfileName = tag + " Profile " + key, Category = category, VisibleIn = "RCCP" });
            db.SaveChanges();
            return key;
        }

        private void ProfileOf(string serial, string key)
        {
            using var db = new RetailCamControlPanelContext();
            // Links a serial to a profile key; the serial's tag prefix lets Dispose remove the
            // link.
            db.DeviceProfileDetails.Add(new DeviceProfileDetails { ServerGuid = tag, DeviceSerial = serial, DeviceProfileId = key });
            db.SaveChanges();
        }

        [Fact]
        public void ConstraintGraph_CountsCompletedAndOutstandingTuningPerRetailProfile()
        {
            // Category 3 profiles appear on the chart and category 1 profiles do not.
            string retail = Profile(3);
            string other = Profile(1);
            // K1 and K2 at stage 8 count as completed for the category-3 profile. K3 at stage 2 is
            // the outstanding one, and K4 belongs to the excluded profile.
            foreach (var (serial, stage, key) in new[] { ("K1", 8, retail), ("K2", 8, retail), ("K3", 2, retail), ("K4", 8, other) })
            {
                View("VR19", Serial(serial), auditStage: stage);
                ProfileOf(Serial(serial), key);
            }
            // K3 also gets an assigned counter at stage 2, placed before the chart is read.
            Counter(Serial("K3"), 2, 11, "Tuner");
            var chart = Global("ConstraintGraph").ToObject<GraphDataWithXAxis>();
            int at = chart.xAxis.IndexOf(tag + " Profile " + retail);
            Assert.True(at >= 0);
            Assert.DoesNotContain(tag + " Profile " + other, chart.xAxis);
            Assert.Equal(new[] { "Completed", "Outstanding Tuning" }, chart.Data.Select(s => s.Name));
            Assert.Equal(2, chart.Data[0].Data[at]);
            Assert.Equal(1, chart.Data[1].Data[at]);
        }

        [Fact]
        public void DeviceAllocatedinLast6MonthswithConstraints_TakesCountersAllocatedInTheLastSixMonths()
        {
            // A category 4 profile is also charted.
            string retail = Profile(4);
            // Allocated 10, 100 and 200 days ago; the 200-day row falls outside the six months, so
            // the first series shows 2 and the second shows 0 for this stage-8 profile.
            foreach (var (serial, days) in new[] { ("L1", 10), ("L2", 100), ("L3", 200) })
            {
                View("VR19", Serial(serial), auditStage: 8, allocation: DateTime.Today.AddDays(-days));
                ProfileOf(Serial(serial), retail);
            }
            var chart = Global("DeviceAllocatedinLast6MonthswithConstraints").ToObject<GraphDataWithXAxis>();
            int at = chart.xAxis.IndexOf(tag + " Profile " + retail);
            Assert.True(at >= 0);
            Assert.Equal(2, chart.Data[0].Data[at]);
            Assert.Equal(0, chart.Data[1].Data[at]);
        }
    }
}
