/*
 * Drives the v2 MongoDB endpoints through the program fixture's HTTP client, and calls
 * VerificationPolicyService and CentralServer_SiteVerificationService directly against the sample
 * databases. Each instance gets a random tag and site id, and its helpers write counter, camera,
 * audit-stage, footfall and SLA rows keyed by them. Dispose deletes everything carrying the tag
 * from RetailCamControlPanel, Workspace, the hive views and two MongoDB collections. The SLA view
 * has no key column, so SetSla snapshots its rows before the first overwrite and Dispose writes
 * them back. Internal site steps are reached by reflection, and their effects are read back from
 * SiteVerificationDetails, SiteReport and the activity log count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Text;
using DataManagerAPI.Databases.RetailCamControlPanel;
using FensaTix.Database;
using FensaTix.Database.Workspace;
using FensaTix.DomainObject;
using FensaTix.DomainObject.Factory;
using FensaTix.DomainObject.ViewModel;
using FensaTix.Repository;
using FensaTix.Service;
using FensaTix.TORTELIOEnum;
using FensaTix.Utility;
using MongoDB.Bson;
using MongoDB.Driver;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace DataManagerAPI.Tests
{
    /// <summary>
    /// The MongoDB v2 jobs (api/v2/MongoDB/Create, GetMongoDataForSEO) over HTTP, and the 006 site verification services
    /// (VerificationPolicyService, CentralServer_SiteVerificationService), which nothing in the program calls: they are
    /// called here on rows this class writes (server guid / serials with a unique tag) in RetailCamControlPanel,
    /// Workspace, the Presto stand-in's "hive" database and the MongoDB stand-in, and removes again.
    /// </summary>
    [Collection("Program")]
    public class SiteVerificationAndMongoDBTests : IDisposable
    {
        private readonly ProgramFixture program;
        /// <summary>
        /// "SV" plus ten hex characters of a fresh GUID gives a 12-character tag, used as
        /// ServerGuid, as the serial prefix and as the SEO run's version, so Dispose can find every
        /// row this instance wrote.
        /// </summary>
        private readonly string tag = "SV" + Guid.NewGuid().ToString("N").Substring(0, 10);
        /// <summary>
        /// Next(90000) gives 0 to 89999, so site ids fall in 900000 to 989999; two instances can
        /// draw the same id, which is why lookups also filter by the tag.
        /// </summary>
        private readonly long siteId = 900000 + new Random().Next(90000);
        /// <summary>
        /// Stays null until SetSla first runs; a non-null value is what tells Dispose that the SLA
        /// view was changed and must be restored.
        /// </summary>
        private List<VerificationSLAViewVM> savedSla;

        /// <summary>
        /// Hive database on the local sample server, holding the views whose rows these tests write
        /// and the services read.
        /// </summary>
        private const string Hive = "Server=127.0.0.1;Database=hive;Uid=dbuser;Pwd=DataManager-Sample-1";

        public SiteVerificationAndMongoDBTests(ProgramFixture program)
        {
            this.program = program;
            // The Presto client names the session's user after USER (or USERNAME), as a login shell sets it.
            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("USER")) && string.IsNullOrEmpty(Environment.GetEnvironmentVariable("USERNAME")))
            {
                // Environment.UserName fills in the account name only when both variables are
                // empty; the value is process-wide, so it also holds for later tests.
                Environment.SetEnvironmentVariable("USER", Environment.UserName);
            }
        }

        public void Dispose()
        {
            // Each context commits its deletes with its own SaveChanges, and every filter uses the
            // tag, so rows of other instances stay.
            using (var db = new RetailCamControlPanelContext())
            {
                db.CounterHealthChecks.RemoveRange(db.CounterHealthChecks.Where(w => w.ServerGuid == tag));
                db.CounterUsageConfigurations.RemoveRange(db.CounterUsageConfigurations.Where(w => w.ServerGuid == tag));
                // Verification details and cameras have no ServerGuid, so they are matched by the
                // tag prefix Counter puts on their serials.
                db.DeviceVerificationDetails.RemoveRange(db.DeviceVerificationDetails.Where(w => w.Serial.StartsWith(tag)));
                db.Ffcameras.RemoveRange(db.Ffcameras.Where(w => w.CompanySerial.StartsWith(tag)));
                db.AllServerBranches.RemoveRange(db.AllServerBranches.Where(w => w.ServerGuid == tag));
                db.SaveChanges();
            }
            using (var db = new WorkspaceContext())
            {
                db.SiteVerificationDetails.RemoveRange(db.SiteVerificationDetails.Where(w => w.ServerGuid == tag));
                db.SiteVerificationVideoLink.RemoveRange(db.SiteVerificationVideoLink.Where(w => w.ServerGuid == tag));
                db.SiteReport.RemoveRange(db.SiteReport.Where(w => w.ServerGuid == tag));
                db.SaveChanges();
            }
            // The hive views are cleaned with plain SQL through Sql, filtered by serverguid.
            Sql("DELETE FROM allserversitedailyfootfalldata_last14d_view WHERE serverguid = @g", ("@g", tag));
            Sql("DELETE FROM site_accuracy_report_url_view WHERE serverguid = @g", ("@g", tag));
            // The SLA view is emptied and refilled from the snapshot, and only when this instance
            // changed it.
            if (savedSla != null)
            {
                Sql("DELETE FROM vr_verification_sla_view");
                savedSla.ForEach(r => Sql("INSERT INTO vr_verification_sla_view VALUES (@a, @b, @c, @d)", ("@a", r.vr30), ("@b", r.vr31), ("@c", r.vr32), ("@d", r.vr33)));
            }
            // SEO runs carry the tag in ApiResponse.version, as CreateSeo sets it.
            MongoDBUtility.GetDatabase("dbo").GetCollection<BsonDocument>("deviceverificationactivitylog").DeleteMany(Builders<BsonDocument>.Filter.Eq("ServerGuid", tag));
            MongoDBUtility.GetDatabase("dbo").GetCollection<BsonDocument>("data_for_seo_keyword").DeleteMany(Builders<BsonDocument>.Filter.Eq("ApiResponse.version", tag));
        }

        private static void Sql(string sql, params (string, object)[] parameters)
        {
            // Values are bound as named parameters by TestDatabase.Run rather than formatted into
            // the statement text.
            TestDatabase.Run(Hive, sql, parameters);
        }

        // ---- rows ----

        /// <summary>
        /// A counter of the test's site: its health-check row, its usage configuration (null: none), its camera and,
        /// when it has one, its audit stage.
        /// </summary>
        private string Counter(string suffix, VerificationAuditStage? stage, int? usageType = (int)DeviceUsageType.Main, bool usageDeleted = false, bool disabled = false, bool camera = true)
        {
            // The serial is the tag plus the suffix, which keeps serials unique per instance and
            // lets Dispose's StartsWith filters catch the camera and verification rows.
            string serial = tag + suffix;
            using var db = new RetailCamControlPanelContext();
            db.CounterHealthChecks.Add(new CounterHealthChecks { ServerGuid = tag, Serial = serial, CompanySerial = serial, BranchId = siteId });
            // A null usageType writes no usage configuration; the CertifySite test expects such a
            // counter not to block certification.
            if (usageType != null)
            {
                db.CounterUsageConfigurations.Add(new CounterUsageConfigurations { ServerGuid = tag, CounterSerial = serial, UsageType = usageType.Value, IsDeleted = usageDeleted });
            }
            // Without a camera there is no Ffcameras row, the case in which CanStartTuning is
            // expected to answer false.
            if (camera)
            {
                db.Ffcameras.Add(new Ffcameras { Serial = serial, CompanySerial = serial, BranchId = siteId, IsDisabled = disabled });
            }
            // Without a stage no DeviceVerificationDetails row is written, and MoveTo's Single
            // would then throw for this serial.
            if (stage != null)
            {
                db.DeviceVerificationDetails.Add(new DeviceVerificationDetails { Serial = serial, AuditStage = (int)stage.Value });
            }
            // All rows of the counter are committed by this one SaveChanges.
            db.SaveChanges();
            return serial;
        }

        private static void MoveTo(string serial, VerificationAuditStage stage)
        {
            using var db = new RetailCamControlPanelContext();
            // Single requires exactly one verification row per serial, so MoveTo only works on
            // counters created with a stage.
            db.DeviceVerificationDetails.Single(w => w.Serial == serial).AuditStage = (int)stage;
            db.SaveChanges();
        }

        private SiteVerificationDetails Site()
        {
            using var db = new WorkspaceContext();
            // SingleOrDefault gives null while no site row exists for the tag and site id, which
            // is why the first tuning check reads Site()?.
            return db.SiteVerificationDetails.SingleOrDefault(w => w.ServerGuid == tag && w.BranchId == siteId);
        }

        /// <summary>
        /// Builds a fresh service for every call, with an empty AccessToken and the tag as second
        /// argument, matching the ServerGuid of the rows written here.
        /// </summary>
        private CentralServer_SiteVerificationService Service() => new CentralServer_SiteVerificationService(new DataManagerAPI.ViewModels.AccessToken(), tag);

        /// <summary>
        /// Calls one of the service's internal site steps (CompleteSiteTuning, UpdateReadinessForSiteQC, UpdateSiteQCDone).
        /// </summary>
        private void Step(string name)
        {
            // Looks the step up as a non-public instance method and passes the site id as its one
            // argument; a wrong name makes GetMethod return null, and an exception inside the step
            // arrives wrapped in TargetInvocationException.
            typeof(CentralServer_SiteVerificationService).GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Service(), new object[] { siteId });
        }

        /// <summary>
        /// Step tests compare this count with the number of calls made, for example 2 after two
        /// CompleteSiteTuning runs.
        /// </summary>
        private int ActivityLogs() => MongoDBUtility.GetDatabase("dbo").GetCollection<BsonDocument>("deviceverificationactivitylog")
            .Find(Builders<BsonDocument>.Filter.Eq("ServerGuid", tag)).ToList().Count;

        private void SetSla(long vr30, long vr31, long vr32, long vr33)
        {
            // The snapshot is taken only on the first call, so a second SetSla in the same test
            // cannot replace the original rows with test values.
            if (savedSla == null)
            {
                using var connection = new MySqlConnection(Hive);
                connection.Open();
                using var command = new MySqlCommand("SELECT vr30, vr31, vr32, vr33 FROM vr_verification_sla_view", connection);
                using var reader = command.ExecuteReader();
                savedSla = new List<VerificationSLAViewVM>();
                while (reader.Read())
                {
                    // GetInt64 reads the four columns in the order of the SELECT, so each value
                    // lands in the field of the same name.
                    savedSla.Add(new VerificationSLAViewVM { vr30 = reader.GetInt64(0), vr31 = reader.GetInt64(1), vr32 = reader.GetInt64(2), vr33 = reader.GetInt64(3) });
                }
            }
            // Leaves exactly one row, the one the policy test expects its SLAs to come from.
            Sql("DELETE FROM vr_verification_sla_view");
            Sql("INSERT INTO vr_verification_sla_view VALUES (@a, @b, @c, @d)", ("@a", vr30), ("@b", vr31), ("@c", vr32), ("@d", vr33));
        }

        // ---- MongoDB v2 ----

        private HttpResponseMessage CreateSeo(string tableName, DateTime lastRun, string taskId)
        {
            // The anonymous object serialises to the JSON body of the Create endpoint:
            // LastRunDateTime decides which day the run belongs to, and ApiResponse.version
            // carries the tag used to find and delete it.
            var body = new
            {
                LastRunDateTime = lastRun,
                ApiResponse = new
                {
                    version = tag, status_code = 20000, status_message = "Ok.", cost = 0.0075m, tasks_count = 1, tasks_error = 0,
                    tasks = new[] { new { id = taskId, result = new[] { new { keyword = "shoes " + taskId, search_volume = 1900, months = new[] { 1, 2 } } } } }
                }
            };
            // table_name selects the target; .Result blocks until the response arrives.
            return program.Client.PostAsync("api/v2/MongoDB/Create?table_name=" + tableName, new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json")).Result;
        }

        private List<JToken> TodaysSeo()
        {
            HttpResponseMessage response = program.Client.GetAsync("api/v2/MongoDB/GetMongoDataForSEO").Result;
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            // Keeps only this instance's runs, since other runs in the shared database may also be
            // today's.
            return JArray.Parse(response.Content.ReadAsStringAsync().Result).Where(r => r["version"]?.ToString() == tag).ToList();
        }

        [Fact]
        public void MongoDB_Create_StoresTheRun_AndGetMongoDataForSEO_AnswersItsApiResponse()
        {
            // DateTime.UtcNow puts the run inside today's window, so GetMongoDataForSEO should
            // answer it.
            HttpResponseMessage created = CreateSeo("data_for_seo_keyword", DateTime.UtcNow, tag + "-today");
            Assert.Equal(HttpStatusCode.OK, created.StatusCode);
            // The body's own Status field is expected to repeat the HTTP 200.
            Assert.Equal(200, (int)JObject.Parse(created.Content.ReadAsStringAsync().Result)["Status"]);

            // Single also proves that the run was stored only once.
            JToken run = Assert.Single(TodaysSeo());
            Assert.Equal(20000, (int)run["status_code"]);
            Assert.Equal(0.0075m, (decimal)run["cost"]);
            Assert.Equal(tag + "-today", run["tasks"][0]["id"].ToString());
            Assert.Equal(1900, (int)run["tasks"][0]["result"][0]["search_volume"]);
            Assert.Equal(new[] { 1, 2 }, run["tasks"][0]["result"][0]["months"].Select(m => (int)m));
        }

        [Fact]
        public void MongoDB_GetMongoDataForSEO_AnswersOnlyTodaysRuns_AndCreateStoresOnlyTheKeywordTable()
        {
            // Yesterday at noon (local time) lies outside today's window and should not be
            // answered.
            Assert.Equal(HttpStatusCode.OK, CreateSeo("data_for_seo_keyword", DateTime.Now.Date.AddDays(-1).AddHours(12), tag + "-yesterday").StatusCode);
            // A run posted for data_for_seo_other is expected to stay out of both the answer and
            // the keyword repository.
            Assert.Equal(HttpStatusCode.OK, CreateSeo("data_for_seo_other", DateTime.UtcNow, tag + "-other").StatusCode);
            // One minute after local midnight, sent as UTC, must still count as today; at UTC+2
            // for example that is 22:01 UTC of the day before, so the test expects the window to
            // follow the local date.
            Assert.Equal(HttpStatusCode.OK, CreateSeo("data_for_seo_keyword", DateTime.Now.Date.AddMinutes(1).ToUniversalTime(), tag + "-early").StatusCode);

            Assert.Equal(new[] { tag + "-early" }, TodaysSeo().Select(r => r["tasks"][0]["id"].ToString()));
            // Yesterday's and the early run are stored under the tag, giving 2, while only one of
            // them is answered as today's.
            Assert.Equal(2, new DataForSEORepository().GetAll().Count(r => r.ApiResponse?.version == tag));
        }

        // ---- VerificationPolicyService ----

        [Fact]
        public void VerificationPolicy_Slas_ComeFromTheOneRowOfThePrestoView_ByStage()
        {
            // Writing 30 to 33 into vr30 to vr33 makes each expected SLA name its column: tuning
            // uses vr32 at TuningStart and VerifyStart and vr33 at TuningInProgress, completed
            // stages give -1, and verification uses vr30 at VerifyStart and vr31 at SiteCertified.
            SetSla(30, 31, 32, 33);
            var policy = new VerificationPolicyService();
            // A workspace with only its audit stage set, which is all these SLA calls are given.
            VerificationWorkspace At(VerificationAuditStage stage) => new VerificationWorkspace { AuditStage = stage };

            Assert.Equal(32, policy.CalculateTuningSLA(At(VerificationAuditStage.TuningStart)));
            Assert.Equal(32, policy.CalculateTuningSLA(At(VerificationAuditStage.VerifyStart)));
            Assert.Equal(33, policy.CalculateTuningSLA(At(VerificationAuditStage.TuningInProgress)));
            Assert.Equal(-1, policy.CalculateTuningSLA(At(VerificationAuditStage.TuningCompleted)));
            Assert.Equal(-1, policy.CalculateTuningSLA(At(VerificationAuditStage.VerifyCompleted)));
            Assert.Equal(30, policy.CalculateVerificationSLA(At(VerificationAuditStage.VerifyStart)));
            Assert.Equal(31, policy.CalculateVerificationSLA(At(VerificationAuditStage.SiteCertified)));
        }

        [Fact]
        public void VerificationPolicy_CanStartTuning_OnlyWithADevice_AsTheWorkspaceFactoryFindsIt()
        {
            // Both counters sit at TuningStart and differ only in the camera row, so any
            // difference in CanStartTuning comes from the device the factory finds.
            string withCamera = Counter("A", VerificationAuditStage.TuningStart);
            string withoutCamera = Counter("B", VerificationAuditStage.TuningStart, camera: false);
            var policy = new VerificationPolicyService();

            // CreateInstance gets only the serial and is expected to load the device and stage
            // from the rows Counter wrote.
            VerificationWorkspace workspace = VerificationWorkspaceFactory.CreateInstance(withCamera);
            Assert.True(policy.CanStartTuning(workspace));
            Assert.Equal(withCamera, workspace.Device.Serial);
            Assert.Equal(VerificationAuditStage.TuningStart, workspace.AuditStage);
            Assert.False(policy.CanStartTuning(VerificationWorkspaceFactory.CreateInstance(withoutCamera)));
        }

        // ---- CentralServer_SiteVerificationService: the site steps ----

        [Fact]
        public void CertifySite_CertifiesASiteWhoseMainCountersAreAllPastAudit_AndLogsTheStep()
        {
            // A main counter at QcCompleted and one at SiteCertified are both expected to count as
            // past audit.
            Counter("A", VerificationAuditStage.QcCompleted);
            Counter("B", VerificationAuditStage.SiteCertified);

            // The second argument is expected to end up in the site's CertifiedBy.
            Meta.Response.MethodResponse response = Service().CertifySite(siteId, 4711);

            Assert.Equal(200, response.StatusCode);
            SiteVerificationDetails site = Site();
            Assert.Equal(4711, site.CertifiedBy);
            // The certification time is only checked to be recent, within five minutes of now.
            Assert.True(site.SiteLastCertifiedDateTime > DateTime.UtcNow.AddMinutes(-5));
            // One certify call is expected to write exactly one activity log.
            Assert.Equal(1, ActivityLogs());
        }

        [Fact]
        public void CertifySite_IsRefusedWhileAMainCounterIsBeforeAudit_ButNotForOtherUsageDisabledOrDeletedConfigurations()
        {
            // Only A is a main, enabled counter with a live configuration; B has usage type 2, C a
            // disabled camera, D a deleted configuration and E none, so their TuningInProgress
            // stage should not block certification.
            Counter("A", VerificationAuditStage.SiteCertified);
            Counter("B", VerificationAuditStage.TuningInProgress, usageType: 2);
            Counter("C", VerificationAuditStage.TuningInProgress, disabled: true);
            Counter("D", VerificationAuditStage.TuningInProgress, usageDeleted: true);
            Counter("E", VerificationAuditStage.TuningInProgress, usageType: null);
            Assert.Equal(200, Service().CertifySite(siteId, 1).StatusCode);

            // F is a main counter at FootfallTuningCompleted, which still counts as before audit,
            // so this certification should fail with 500 and leave CertifiedBy at 1.
            string pending = Counter("F", VerificationAuditStage.FootfallTuningCompleted);
            Assert.Equal(500, Service().CertifySite(siteId, 2).StatusCode);
            Assert.Equal(1, Site().CertifiedBy);
            // The refused attempt is logged too: two calls, two logs.
            Assert.Equal(2, ActivityLogs());

            // At AuditCompleted, F should no longer block, and CertifiedBy takes the new value 3.
            MoveTo(pending, VerificationAuditStage.AuditCompleted);
            Assert.Equal(200, Service().CertifySite(siteId, 3).StatusCode);
            Assert.Equal(3, Site().CertifiedBy);
        }

        [Fact]
        public void CompleteSiteTuning_MovesTheLastTunedTimeOnlyOnceNoMainCounterIsStillTuning()
        {
            // A at TuningCompleted is expected to count as still tuning, while B at
            // FootfallTuningCompleted counts as done.
            string counter = Counter("A", VerificationAuditStage.TuningCompleted);
            Counter("B", VerificationAuditStage.FootfallTuningCompleted);

            Step("CompleteSiteTuning");
            // The first run leaves no last-tuned time yet still writes a log.
            Assert.Null(Site()?.SiteLastTunedDateTime);
            Assert.Equal(1, ActivityLogs());

            // Once A has moved on, the second run should set the time and add a second log.
            MoveTo(counter, VerificationAuditStage.FootfallTuningCompleted);
            Step("CompleteSiteTuning");
            Assert.True(Site().SiteLastTunedDateTime > DateTime.UtcNow.AddMinutes(-5));
            Assert.Equal(2, ActivityLogs());
        }

        [Fact]
        public void SiteQcSteps_SetAndClearReadinessAndQcDone_ByTheStagesOfTheMainCounters()
        {
            // FootfallTuningCompleted is expected to make the site ready for QC but not yet
            // QC-done.
            string counter = Counter("A", VerificationAuditStage.FootfallTuningCompleted);

            Step("UpdateReadinessForSiteQC");
            Step("UpdateSiteQCDone");
            Assert.True(Site().IsReadyForSiteQc);
            Assert.False(Site().IsSiteQcDone);

            // AuditCompleted is expected to mark site QC done.
            MoveTo(counter, VerificationAuditStage.AuditCompleted);
            Step("UpdateSiteQCDone");
            Assert.True(Site().IsSiteQcDone);

            // Moving back to TuningInProgress checks that both steps clear their flags as well as
            // set them.
            MoveTo(counter, VerificationAuditStage.TuningInProgress);
            Step("UpdateReadinessForSiteQC");
            Step("UpdateSiteQCDone");
            Assert.False(Site().IsReadyForSiteQc);
            Assert.False(Site().IsSiteQcDone);
        }

        // ---- CentralServer_SiteVerificationService: reports ----

        [Fact]
        public void GenerateReport_SumsTheLastThreeDays_KeepsOneReportAndTheGivenVideos_AndGetReportDetailAnswersIt()
        {
            // The branch row supplies the site code, expected in the report metadata as "S" plus
            // the site id.
            using (var db = new RetailCamControlPanelContext())
            {
                db.AllServerBranches.Add(new AllServerBranches { ServerGuid = tag, BranchId = siteId, BranchCode = "S" + siteId, BranchName = "Site " + tag, SiteVerifiedDate = DateTime.UtcNow, UpdatedDateTime = DateTime.UtcNow });
                db.SaveChanges();
            }
            // Five days; the three latest (inserted out of order) count: in 100 + 110 + 90 = 300, out 95 + 100 + 85 = 280.
            var days = new (int Ago, double In, double Out)[] { (1, 100, 95), (5, 1000, 10), (3, 90, 85), (4, 500, 1), (2, 110, 100) };
            foreach (var (ago, inCount, outCount) in days)
            {
                // Each date is local midnight of that day, sent as text; values follow the view's
                // column order: guid, branch, date, in, out.
                Sql("INSERT INTO allserversitedailyfootfalldata_last14d_view VALUES (@g, @b, @d, @i, @o)", ("@g", tag), ("@b", siteId), ("@d", DateTime.Today.AddDays(-ago).ToString("yyyy-MM-dd HH:mm:ss")), ("@i", inCount), ("@o", outCount));
            }
            // The URL that GetReportDetail is expected to hand back for this site.
            Sql("INSERT INTO site_accuracy_report_url_view VALUES (@g, @b, @u)", ("@g", tag), ("@b", siteId), ("@u", "http://localhost/report/" + tag));

            // The second report for the same site is expected to replace the first report and its
            // videos, leaving one SiteReport and only video 9.
            Service().GenerateReport(SiteReportType.AccuracyReport, siteId, new List<long> { 7, 8 });
            Service().GenerateReport(SiteReportType.AccuracyReport, siteId, new List<long> { 9 });

            SiteVerificationDetails site = Site();
            // Out over in gives 280 / 300 = 0.93333, rounded to 0.9333, and the discrepancy is 20
            // / 300 = 0.0667.
            Assert.Equal(0.9333, site.SiteInOutAccuracy);
            Assert.Equal(0.0667, site.SiteInOutDiscrepancy);
            using (var db = new WorkspaceContext())
            {
                Assert.Equal(new long[] { 9 }, db.SiteVerificationVideoLink.Where(w => w.ServerGuid == tag && w.BranchId == siteId).Select(s => s.VideoId).ToArray());
                SiteReport report = Assert.Single(db.SiteReport.Where(w => w.ServerGuid == tag && w.BranchId == siteId));
                JObject meta = JObject.Parse(report.Metadata);
                Assert.Equal("S" + siteId, meta["SiteCode"].ToString());
                Assert.Equal(300, (int)meta["InNumber"]);
                Assert.Equal(280, (int)meta["OutNumber"]);

                // GetReportDetail is static and is expected to pair the view's URL with the stored
                // report's guid and metadata.
                ReportDetail detail = Assert.Single(CentralServer_SiteVerificationService.GetReportDetail(SiteReportType.AccuracyReport, siteId, tag));
                Assert.Equal("http://localhost/report/" + tag, detail.Url);
                Assert.Equal(report.ReportGuid, detail.Guid);
                Assert.Equal(report.Metadata, detail.Metadata);
            }
            // An undefined report type, 99, is expected to give an empty result rather than an
            // error.
            Assert.Empty(CentralServer_SiteVerificationService.GetReportDetail((SiteReportType)99, siteId, tag));
        }
    }
}
