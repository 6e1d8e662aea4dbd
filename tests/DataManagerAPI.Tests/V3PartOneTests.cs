/*
 * Drives the v3 API through the shared fixture's HTTP client, and calls managers and services
 * directly for the parts that have no route. Tests seed rows straight into several databases
 * through their contexts or the Sql helper from TestDatabase. Those stores are the central server
 * list, the reseller portal, the control panel, the remark store and the cube store. Each test
 * calls the endpoints, reads the stored state back, and deletes what it added in a finally block.
 * Random ids and names keep separate runs apart. The Keycloak tests first get an admin client from
 * a client-credentials token and create the roles and users they need.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using DataManagerAPI.Databases.RetailCamControlPanel;
using DataManagerAPI.Helpers;
using DataManagerAPI.ViewModels;
using DevExtreme.AspNet.Mvc;
using FensaTix.Database.CentralServerControl;
using FensaTix.Database.Remark;
using FensaTix.Database.ResellerPortal;
using FensaTix.Domain.Services;
using FensaTix.Service;
using FensaTix.TORTELIOException;
using FensaTix.v3.Domain.Services;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using VelbeMex.ViewModel;
using Xunit;
using RccpCompanies = DataManagerAPI.Databases.RetailCamControlPanel.Companies;
using RccpUsers = DataManagerAPI.Databases.RetailCamControlPanel.Users;
using static DataManagerAPI.Tests.TestDatabase;

namespace DataManagerAPI.Tests
{
    /// <summary>
    /// The v3 Company, Device, Server, Site, Role, User and Page routes over HTTP, and the parts of v3 that nothing in
    /// the program calls (entity remarks, the page-access migration, the recipient lists) through their own entries.
    /// </summary>
    [Collection("Program")]
    public class V3PartOneTests
    {
        /// <summary>
        /// Base URL of the Keycloak server the role tests administer; KeycloakAdmin builds both the
        /// token URL and the admin API root from it.
        /// </summary>
        private const string Keycloak = "http://localhost:8901/";
        private readonly ProgramFixture program;

        public V3PartOneTests(ProgramFixture program)
        {
            this.program = program;
        }

        /// <summary>
        /// Ids fall between 930000000 and 939999999, so rows seeded by one test are unlikely to
        /// clash with another's.
        /// </summary>
        private static long NewId() => 930000000L + Random.Shared.Next(10000000);

        /// <summary>
        /// Appends the first ten hex digits of a new GUID to the prefix, giving a fresh name on
        /// each call.
        /// </summary>
        private static string NewName(string prefix) => prefix + Guid.NewGuid().ToString("N").Substring(0, 10);

        /// <summary>
        /// Prefixes every path with api/v3/ and attaches a JSON body only when one is given, so
        /// GETs and body-less POSTs go out without content. It blocks on Result.
        /// </summary>
        private HttpResponseMessage Send(HttpMethod method, string path, object body = null)
        {
            var request = new HttpRequestMessage(method, "api/v3/" + path);
            if (body != null)
            {
                request.Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
            }
            return program.Client.SendAsync(request).Result;
        }

        private static string Text(HttpResponseMessage response) => response.Content.ReadAsStringAsync().Result;

        /// <summary>
        /// Asserts status 200, using the path and response text as the failure message, then parses
        /// the body. An empty body yields null rather than a parse error, which is why callers of
        /// routes that answer with nothing ignore the result.
        /// </summary>
        private JToken Ok(HttpMethod method, string path, object body = null)
        {
            HttpResponseMessage response = Send(method, path, body);
            string text = Text(response);
            Assert.True(response.StatusCode == HttpStatusCode.OK, path + ": " + text);
            return text.Length == 0 ? null : JToken.Parse(text);
        }

        /// <summary>
        /// A company of a server in the central list, its reseller, server, plans and subscription.
        /// </summary>
        private static (string ServerGuid, long CompanyId, long ResellerId) SeedCompany()
        {
            // The server guid ties together the central company row, the server row, the plan and
            // the subscription. The reseller id ties the central row to the portal company whose
            // name the account endpoint reports.
            string serverGuid = NewName("v3srv-");
            long companyId = NewId(), resellerId = NewId();
            using (var csc = new CentralServerControlContext())
            {
                csc.AllServerCompanies.Add(new AllServerCompanies { ServerGuid = serverGuid, CompanyId = companyId, CompanyName = "V3 Shop", ResellerId = resellerId });
                csc.Ffservers.Add(new Ffservers { ServerGuid = serverGuid, ServerName = "V3 Server", ServerAddress = "http://v3.test" });
                csc.SaveChanges();
            }
            using (var portal = new ResellerPortalContext())
            {
                portal.Companies.Add(new FensaTix.Database.ResellerPortal.Companies { Id = resellerId, CompanyName = "V3 Reseller" });
                portal.SaveChanges();
            }
            using (var db = new RetailCamControlPanelContext())
            {
                db.Companies.Add(new RccpCompanies { Id = companyId, CompanyName = "V3 Shop", CompanyCode = "V3" + companyId, FensaTix = true });
                // All three wifi flags start true, so the wifi test can see each call clear or set
                // them.
                db.CompanySettings.Add(new CompanySettings { CompanyId = companyId, FirstDayOfWeek = "Monday", DisabledWifiModule = true, HideDeviceSsid = true, DisabledWifiCounting = true });
                db.SupportServicePlans.Add(new SupportServicePlans { ServerGuid = serverGuid, CompanyId = companyId, BasePlanId = 3 });
                db.CompanySupportContractSubscriptions.Add(new CompanySupportContractSubscriptions { ServerGuid = serverGuid, CompanyId = companyId, PlanId = 7, StartedUtcDateTime = new DateTime(2026, 1, 1) });
                db.SaveChanges();
            }
            return (serverGuid, companyId, resellerId);
        }

        private static void RemoveCompany(string serverGuid, long companyId, long resellerId)
        {
            // Deletes by key with raw SQL in each database. This includes announcement and
            // page-access rows that some tests create through the API; for a test that never made
            // them, those DELETEs simply match nothing.
            Sql("CentralServerControl", $"DELETE FROM AllServerCompanies WHERE ServerGuid='{serverGuid}'; DELETE FROM Ffservers WHERE ServerGuid='{serverGuid}'");
            Sql("ResellerPortal", $"DELETE FROM Companies WHERE Id={resellerId}");
            Sql("RetailCamControlPanel", $"DELETE FROM Companies WHERE Id={companyId}; DELETE FROM CompanySettings WHERE CompanyId={companyId}; " +
                $"DELETE FROM SupportServicePlans WHERE CompanyId={companyId}; DELETE FROM CompanySupportContractSubscriptions WHERE CompanyId={companyId}; " +
                $"DELETE FROM AnnouncementMessages WHERE CompanyId={companyId}; DELETE FROM PageAccesses WHERE CompanyId={companyId}");
        }

        [Fact]
        public void Company_IsReadFromTheCentralList_WithItsAccountPlansAndSubscription()
        {
            var (serverGuid, companyId, resellerId) = SeedCompany();
            try
            {
                // The company is looked up by id within the given server guid; an unknown guid
                // gives 400 with the text Company not found.
                Assert.Equal("V3 Shop", (string)Ok(HttpMethod.Get, $"Company/{companyId}?serverGuid={serverGuid}")["Name"]);
                Assert.Equal(companyId, (long)Ok(HttpMethod.Post, $"Company/GetCompany?serverGuid={serverGuid}&id={companyId}")["Id"]);
                HttpResponseMessage unknown = Send(HttpMethod.Get, $"Company/{companyId}?serverGuid=no-such-server");
                Assert.Equal(HttpStatusCode.BadRequest, unknown.StatusCode);
                Assert.Equal("Company not found", Text(unknown));

                // One JSON body serves the account, plan and contract requests below.
                var payload = new { ServerGuid = serverGuid, CompanyId = companyId };
                JToken account = Ok(HttpMethod.Post, "Company/GetCompanyAccount", payload);
                Assert.Equal("V3 Reseller", (string)account["CompanyAccountInfo_Company"]["ResellerName"]);
                Assert.True((bool)account["CompanyAccountInfo_Company"]["Active"]);
                Assert.Equal("http://v3.test", (string)account["CompanyAccountInfo_Server"]["ServerAddress"]);

                JToken plans = Ok(HttpMethod.Post, "Company/GetCompanySupportServicePlan", payload);
                Assert.Contains(plans, p => (long)p["CompanyId"] == companyId && (long)p["BasePlanId"] == 3);
                // The plan list may carry rows with CompanyId 0 alongside this company's, but none
                // of any other company.
                Assert.DoesNotContain(plans, p => (long)p["CompanyId"] != 0 && (long)p["CompanyId"] != companyId);

                // The two actions of one route: the JSON body gives the contract, the query the latest subscription.
                JToken contract = Ok(HttpMethod.Post, "Company/GetCompanySupportContractSubscription", payload);
                Assert.True((bool)contract["CompanySupportContractInfo_Contract"]["Subscription"]);
                Assert.Equal(7, (long)contract["CompanySupportContractInfo_Contract"]["PlanId"]);
                // The same route called with query parameters instead of a body returns the latest
                // subscription directly, so PlanId is read at the top level.
                Assert.Equal(7, (long)Ok(HttpMethod.Post, $"Company/GetCompanySupportContractSubscription?serverGuid={serverGuid}&companyId={companyId}")["PlanId"]);

                // Only checks that the delete route answers 200; nothing in the database is
                // inspected afterwards.
                Ok(HttpMethod.Delete, $"Company/{companyId}/Site/5");
            }
            finally
            {
                RemoveCompany(serverGuid, companyId, resellerId);
            }
        }

        [Fact]
        public void CompanyWifi_EachChoiceSetsTheFlags_AndOtherChoicesAreRefused()
        {
            var (serverGuid, companyId, resellerId) = SeedCompany();
            // Opens a new context on each call, so every read sees what the API has just written
            // rather than an entity already tracked.
            CompanySettings Read()
            {
                using var db = new RetailCamControlPanelContext();
                return db.CompanySettings.Single(s => s.CompanyId == companyId);
            }
            try
            {
                // DETECTFLOOR clears both DisabledWifiModule and HideDeviceSsid. DETECTSHOPPER
                // then sets HideDeviceSsid, and NONE sets DisabledWifiModule.
                Ok(HttpMethod.Post, $"Company/{companyId}/Settings/Wifi", new { CompanyId = companyId, Wifi = "DETECTFLOOR" });
                Assert.False(Read().DisabledWifiModule);
                Assert.False(Read().HideDeviceSsid);
                Ok(HttpMethod.Post, $"Company/{companyId}/Settings/Wifi", new { CompanyId = companyId, Wifi = "DETECTSHOPPER" });
                Assert.True(Read().HideDeviceSsid);
                Ok(HttpMethod.Post, $"Company/{companyId}/Settings/Wifi", new { CompanyId = companyId, Wifi = "NONE" });
                Assert.True(Read().DisabledWifiModule);
                // Any other choice is refused with 400 and an Invalid selection message.
                HttpResponseMessage refused = Send(HttpMethod.Post, $"Company/{companyId}/Settings/Wifi", new { CompanyId = companyId, Wifi = "Public" });
                Assert.Equal(HttpStatusCode.BadRequest, refused.StatusCode);
                Assert.Contains("Invalid selection", Text(refused));

                // IsWifiCountingEnabled true clears DisabledWifiCounting and false sets it again,
                // so the flag is the inverse of the request value.
                Ok(HttpMethod.Post, $"Company/{companyId}/Settings/WifiCounting", new { CompanyId = companyId, IsWifiCountingEnabled = true });
                Assert.False(Read().DisabledWifiCounting);
                Ok(HttpMethod.Post, $"Company/{companyId}/Settings/WifiCounting", new { CompanyId = companyId, IsWifiCountingEnabled = false });
                Assert.True(Read().DisabledWifiCounting);
                // CompanyId 0 counts as missing and yields the required-value message; the status
                // code is not asserted here.
                refused = Send(HttpMethod.Post, $"Company/{companyId}/Settings/WifiCounting", new { CompanyId = 0, IsWifiCountingEnabled = false });
                Assert.Contains("Value for CompanyId and isWifiCountingEnabled is required!", Text(refused));
            }
            finally
            {
                RemoveCompany(serverGuid, companyId, resellerId);
            }
        }

        [Fact]
        public void Announcement_IsAddedThenReplaced()
        {
            long companyId = NewId();
            try
            {
                // Before any announcement exists, the GET answers 204 No Content.
                Assert.Equal(HttpStatusCode.NoContent, Send(HttpMethod.Get, $"Company/{companyId}/Announcement").StatusCode);
                Ok(HttpMethod.Post, "Company/UpdateAnnouncement", new { CompanyId = companyId, Message = "Closed on Monday" });
                // The second update replaces the first: the GET returns the latest text, and only
                // one row remains for the company.
                Ok(HttpMethod.Post, "Company/UpdateAnnouncement", new { CompanyId = companyId, Message = "Open again" });
                Assert.Equal("Open again", Text(Send(HttpMethod.Get, $"Company/{companyId}/Announcement")));
                using var db = new RetailCamControlPanelContext();
                Assert.Equal(1, db.AnnouncementMessages.Count(a => a.CompanyId == companyId));
            }
            finally
            {
                Sql("RetailCamControlPanel", $"DELETE FROM AnnouncementMessages WHERE CompanyId={companyId}");
            }
        }

        [Fact]
        public void EntityData_ExportedFromOneServer_ImportsTheCompanyAndItsSettings()
        {
            var (serverGuid, companyId, resellerId) = SeedCompany();
            long importedId = NewId();
            try
            {
                // Exports the seeded company, points the export at a new id with AccType changed
                // to 2, and imports it. The import must create both a company row and a settings
                // row under importedId, carrying the changed AccType.
                JObject entityData = (JObject)Ok(HttpMethod.Get, $"Company/EntityData?serverGuid={serverGuid}&id={companyId}");
                Assert.Equal("V3 Shop", (string)entityData["Info"]["CompanyName"]);
                entityData["Info"]["Id"] = importedId;
                entityData["Data"]["AccType"] = 2;
                Ok(HttpMethod.Post, "Company/EntityData/Import", entityData);

                using var db = new RetailCamControlPanelContext();
                Assert.Equal("V3 Shop", db.Companies.Single(c => c.Id == importedId).CompanyName);
                Assert.Equal(2, db.CompanySettings.Single(s => s.CompanyId == importedId).AccType);
            }
            finally
            {
                RemoveCompany(serverGuid, companyId, resellerId);
                // The imported company has its own id, so it needs its own delete next to
                // RemoveCompany.
                Sql("RetailCamControlPanel", $"DELETE FROM Companies WHERE Id={importedId}; DELETE FROM CompanySettings WHERE CompanyId={importedId}");
            }
        }

        [Fact]
        public void Pages_GrantsOfCompaniesAndUsersAreAddedAndRemoved_AndUnknownPagesRefused()
        {
            long companyId = NewId(), userId = NewId();
            using (var db = new RetailCamControlPanelContext())
            {
                db.Users.Add(new RccpUsers { Id = userId, UserName = NewName("v3user-"), UserRole = "user", CompanyCode = "V3" });
                db.SaveChanges();
            }
            try
            {
                // Grants per company behave as a set. The second call adds report and removes
                // site, leaving device and report, which are compared after sorting.
                Ok(HttpMethod.Post, $"Company/{companyId}/AccessiblePages", new { PageIdsToAdd = new[] { "site", "device" }, PageIdsToRemove = new string[0] });
                Ok(HttpMethod.Post, $"Company/{companyId}/AccessiblePages", new { PageIdsToAdd = new[] { "report" }, PageIdsToRemove = new[] { "site" } });
                Assert.Equal(new[] { "device", "report" }, Ok(HttpMethod.Get, $"Company/{companyId}/AccessiblePages").Select(p => (string)p["Id"]).OrderBy(i => i));

                // A page id that is not known is refused with 400.
                HttpResponseMessage unknown = Send(HttpMethod.Post, $"User/{userId}/AccessiblePages", new { PageIdsToAdd = new[] { "no-such-page" } });
                Assert.Equal(HttpStatusCode.BadRequest, unknown.StatusCode);
                // The duplicate dashboard in one request still leaves a single grant. After report
                // is removed, the GET returns just dashboard.
                Ok(HttpMethod.Post, $"User/{userId}/AccessiblePages", new { PageIdsToAdd = new[] { "dashboard", "report", "dashboard" } });
                Ok(HttpMethod.Post, $"User/{userId}/AccessiblePages", new { PageIdsToRemove = new[] { "report" } });
                Assert.Equal(new[] { "dashboard" }, Ok(HttpMethod.Get, $"User/{userId}/AccessiblePages").Select(p => (string)p["Id"]));

                // The hex token carries this user and company. Access/Pages resolves the pages for
                // that token and must return only the Dashboard page, matched by its display name.
                string token = AreasApiTests.HexToken(new AccessToken { UserID = userId, CompanyID = companyId, Role = "user" });
                JToken pages = Ok(HttpMethod.Get, "Access/Pages?encryptedAccessToken=" + token);
                Assert.Equal("Dashboard", (string)pages.Single()["Name"]);
            }
            finally
            {
                // Removes page grants under both ids and the seeded user.
                Sql("RetailCamControlPanel", $"DELETE FROM PageAccesses WHERE CompanyId={companyId} OR UserId={userId}; DELETE FROM Users WHERE Id={userId}");
            }
        }

        /// <summary>
        /// A device of this machine's device list on a site of the branch list, with its camera and health rows.
        /// </summary>
        private static (string Serial, long BranchId) SeedDevice(string firmware, string patch)
        {
            // The serial is used as both Serial and CompanySerial in all three seeded rows. Every
            // lookup and delete in these tests goes by CompanySerial.
            string serial = NewName("V3DEV");
            long branchId = NewId();
            using var db = new RetailCamControlPanelContext();
            // The device is listed under Utility.GetServerGuid() with company 1 and a fresh branch
            // id. Firmware and patch come from the caller, so the wifi test can seed devices the
            // version check refuses.
            db.AllServerDeviceView.Add(new AllServerDeviceView { Serial = serial, CompanySerial = serial, ServerGuid = Utility.GetServerGuid(), CompanyId = 1, BranchId = branchId, CameraFirmwareVersion = firmware, PatchVersion = patch, LastHeartBeat = 0 });
            // Both wifi flags start disabled, so a successful enable is visible on the camera row.
            db.Ffcameras.Add(new Ffcameras { Serial = serial, CompanySerial = serial, BranchId = branchId, IsWifiDisabled = true, IsWifiModuleDisabled = true });
            db.CounterHealthChecks.Add(new CounterHealthChecks { Serial = serial, CompanySerial = serial, BranchId = branchId });
            db.SaveChanges();
            return (serial, branchId);
        }

        private static void RemoveDevice(string serial)
        {
            // Also removes the configuration jobs and pathmap status rows that the API adds for
            // the device.
            Sql("RetailCamControlPanel", $"DELETE FROM AllServerDeviceView WHERE CompanySerial='{serial}'; DELETE FROM Ffcameras WHERE CompanySerial='{serial}'; " +
                $"DELETE FROM CounterHealthChecks WHERE CompanySerial='{serial}'; DELETE FROM DeviceConfigurationJobRequests WHERE DeviceSerial='{serial}'; " +
                $"DELETE FROM DevicePathmapStatus WHERE DeviceSerial='{serial}'");
        }

        [Fact]
        public void Device_IsReadDeactivatedAndActivated_EachActionLogged_AndTheHeartbeatKept()
        {
            var (serial, branchId) = SeedDevice("4.6.2", "p20");
            try
            {
                Assert.Equal(branchId, (long)Ok(HttpMethod.Get, $"Device/{serial}")["BranchId"]);
                // Deactivate sets IsDisabled on the camera row and Activate clears it. The two
                // actions must appear in that order among the Device log entries ProgramFixture
                // returns for this serial.
                Ok(HttpMethod.Post, $"Device/{serial}/Deactivate");
                using (var db = new RetailCamControlPanelContext())
                {
                    Assert.True(db.Ffcameras.Single(c => c.CompanySerial == serial).IsDisabled);
                }
                Ok(HttpMethod.Post, $"Device/{serial}/Activate");
                Assert.Equal(new[] { "Deactivated", "Activated" }, ProgramFixture.StandInLogs("Device").Where(l => (string)l["DeviceSerial"] == serial).Select(l => (string)l["Detail"]));

                // A heartbeat stores DataTimestamp as the camera's LastHeartBeat and stores the
                // uploaded UTC time on the health-check row.
                Ok(HttpMethod.Post, "Device/Heartbeat", new { CompanySerial = serial, DataTimestamp = 1765600000, UploadedLocalDateTime = "2026-12-13T10:00:00", UploadedUTCDateTime = "2026-12-13T02:00:00" });
                using (var db = new RetailCamControlPanelContext())
                {
                    // IsDisabled is still false from the earlier Activate; the heartbeat leaves it
                    // so.
                    Assert.False(db.Ffcameras.Single(c => c.CompanySerial == serial).IsDisabled);
                    Assert.Equal(1765600000, db.Ffcameras.Single(c => c.CompanySerial == serial).LastHeartBeat);
                    Assert.Equal(new DateTime(2026, 12, 13, 2, 0, 0), db.CounterHealthChecks.Single(c => c.CompanySerial == serial).UtclastHeartBeatDateTime);
                }
                // Deletes the health-check row, so the next heartbeat must create a new one whose
                // LastHeartBeat is taken from the new DataTimestamp.
                Sql("RetailCamControlPanel", $"DELETE FROM CounterHealthChecks WHERE CompanySerial='{serial}'");
                Ok(HttpMethod.Post, "Device/Heartbeat", new { CompanySerial = serial, DataTimestamp = 1765600060, UploadedLocalDateTime = "2026-12-13T10:01:00", UploadedUTCDateTime = "2026-12-13T02:01:00" });
                using (var db = new RetailCamControlPanelContext())
                {
                    Assert.Equal(1765600060, db.CounterHealthChecks.Single(c => c.CompanySerial == serial).LastHeartBeat);
                }
                // Activating a serial with no device rows gives 400.
                Assert.Equal(HttpStatusCode.BadRequest, Send(HttpMethod.Post, "Device/no-such-device/Activate").StatusCode);
            }
            finally
            {
                RemoveDevice(serial);
            }
        }

        [Fact]
        public void DeviceWifiSettings_NeedTheFirmwareAndPatch_AndQueueAConfigurationJob()
        {
            // Seeds three devices: one at 4.6.2/p20 that must be accepted, and two whose names
            // mark whether firmware or patch falls short. Both of those must be refused.
            var (serial, _) = SeedDevice("4.6.2", "p20");
            var (oldFirmware, _) = SeedDevice("3.4.0", "p200");
            var (oldPatch, _) = SeedDevice("4.6.0", "p14");
            try
            {
                // Enabling WifiCounting and WifiModule clears their disabled flags, and WifiSSID
                // with Enabled false hides the SSID. Each call also queues one job whose key is
                // Wificounting plus the setting name.
                Ok(HttpMethod.Post, $"Device/{serial}/Settings/WifiCounting", new { Enabled = true });
                Ok(HttpMethod.Post, $"Device/{serial}/Settings/WifiModule", new { Enabled = true });
                Ok(HttpMethod.Post, $"Device/{serial}/Settings/WifiSSID", new { Enabled = false });
                using (var db = new RetailCamControlPanelContext())
                {
                    Ffcameras camera = db.Ffcameras.Single(c => c.CompanySerial == serial);
                    Assert.False(camera.IsWifiDisabled);
                    Assert.False(camera.IsWifiModuleDisabled);
                    Assert.False(camera.IsSsidvisible);
                    var jobs = db.DeviceConfigurationJobRequests.Where(j => j.DeviceSerial == serial).ToList();
                    Assert.Equal(new[] { "Wificounting.IsSSIDVisible", "Wificounting.Wificounting", "Wificounting.Wifimodule" }, jobs.Select(j => j.ConfigKey).OrderBy(k => k));
                    // The job value is a JSON array holding one object; enabling counting stores
                    // Wificounting as 1.
                    Assert.Equal("[{\"Wificounting\":1}]", jobs.Single(j => j.ConfigKey == "Wificounting.Wificounting").ConfigValue);
                }
                // Each under-version device answers 400 with a not supported message, before any
                // settings change.
                foreach (string refused in new[] { oldFirmware, oldPatch })
                {
                    HttpResponseMessage response = Send(HttpMethod.Post, $"Device/{refused}/Settings/WifiCounting", new { Enabled = true });
                    Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
                    Assert.Contains("not supported", Text(response));
                }
                // Called directly, an unknown config key throws InvalidTypeException rather than
                // queueing a job.
                Assert.Throws<InvalidTypeException>(() => new DeviceConfigurationService().CreateConfigurationJobRequest(0, serial, "no.such.key", new object[0]));
            }
            finally
            {
                RemoveDevice(serial);
                RemoveDevice(oldFirmware);
                RemoveDevice(oldPatch);
            }
        }

        [Fact]
        public void PathmapStatus_KeepsOneRowPerDevice_AndReachesTheOperationsLog()
        {
            var (serial, _) = SeedDevice("4.6.2", "p20");
            try
            {
                // Two upserts for one serial leave a single row holding the latest state, 7. Both
                // remarks are logged in order to the DevicePathmapUpdateActivity entries.
                Ok(HttpMethod.Post, $"Device/{serial}/UpsertPathmapStatus", new { DeviceSerial = serial, State = 5, Remark = "collecting", CreatedUtcDateTime = "2026-12-01T00:00:00" });
                Ok(HttpMethod.Post, $"Device/{serial}/UpsertPathmapStatus", new { DeviceSerial = serial, State = 7, Remark = "done", CreatedUtcDateTime = "2026-12-01T00:00:00" });
                using (var db = new RetailCamControlPanelContext())
                {
                    Assert.Equal(7, db.DevicePathmapStatus.Single(s => s.DeviceSerial == serial).State);
                }
                Assert.Equal(new[] { "collecting", "done" }, ProgramFixture.StandInLogs("DevicePathmapUpdateActivity").Where(l => (string)l["DeviceSerial"] == serial).Select(l => (string)l["Remark"]));
            }
            finally
            {
                RemoveDevice(serial);
            }
        }

        [Fact]
        public void ServerAndSite_AreReadAndTheSitesSettingsWritten()
        {
            var (serverGuid, companyId, resellerId) = SeedCompany();
            // The site is registered under this machine's server guid; the Site/{guid}/{id} read
            // further down looks it up by that guid and id.
            string thisServer = Utility.GetServerGuid();
            long siteId = NewId();
            using (var db = new RetailCamControlPanelContext())
            {
                db.AllServerBranches.Add(new AllServerBranches { ServerGuid = thisServer, BranchId = siteId, CompanyId = companyId, BranchName = "V3 Site", Timezone = "Asia/Kuala_Lumpur", SiteVerifiedDate = DateTime.UtcNow, UpdatedDateTime = DateTime.UtcNow });
                // One prediction an hour ahead and one two days back. CheckoutPrediction must
                // return only the future one, with queue length 2.
                db.QueuePredictions.Add(new QueuePredictions { BranchId = siteId, PredictionDateTime = DateTime.UtcNow.AddHours(1), PredictionQueueLength = 2, CreatedDateTime = DateTime.UtcNow });
                db.QueuePredictions.Add(new QueuePredictions { BranchId = siteId, PredictionDateTime = DateTime.UtcNow.AddDays(-2), PredictionQueueLength = 9, CreatedDateTime = DateTime.UtcNow });
                db.SaveChanges();
            }
            try
            {
                Assert.Equal("V3 Server", (string)Ok(HttpMethod.Post, $"Server/GetServer?serverGuid={serverGuid}")["Name"]);
                Assert.Equal(HttpStatusCode.BadRequest, Send(HttpMethod.Post, "Server/GetServer?serverGuid=no-such-server").StatusCode);

                Ok(HttpMethod.Post, $"Site/{siteId}/Settings/WifiDwellTime", new { MinDwellThreshold = 60, MaxDwellThreshold = 3600 });
                Ok(HttpMethod.Post, $"Site/{siteId}/Settings/GeoCoordinate", new { Latitude = 3.1, Longitude = 101.6 });
                var hours = new[] { new { Day = 1, StartTime = "2026-01-05T09:00:00", EndTime = "2026-01-05T21:00:00", IsDayOff = false } };
                // The same hours are posted twice; the Single query below shows the second post
                // replaces the row instead of adding one.
                Ok(HttpMethod.Post, $"Site/{siteId}/Settings/OperatingHours", hours);
                Ok(HttpMethod.Post, $"Site/{siteId}/Settings/OperatingHours", hours);
                // Reads the site back, showing the dwell thresholds and coordinates posted above
                // were stored.
                JToken site = Ok(HttpMethod.Post, $"Site/{thisServer}/{siteId}");
                Assert.Equal(3600, (int)site["MaxDwellThreshold"]);
                Assert.Equal(101.6, (double)site["Longitude"]);
                using (var db = new RetailCamControlPanelContext())
                {
                    Assert.Equal(21, db.FfbranchOperatingHours.Single(h => h.BranchId == siteId).EndTime.Hour);
                }
                Assert.Equal(new[] { 2.0 }, Ok(HttpMethod.Get, $"Site/{siteId}/CheckoutPrediction").Select(p => (double)p["PredictionQueueLength"]));
                // A site id with no branch row is refused with 400.
                Assert.Equal(HttpStatusCode.BadRequest, Send(HttpMethod.Post, $"Site/{NewId()}/Settings/GeoCoordinate", new { Latitude = 1.0 }).StatusCode);
            }
            finally
            {
                RemoveCompany(serverGuid, companyId, resellerId);
                Sql("RetailCamControlPanel", $"DELETE FROM AllServerBranches WHERE BranchId={siteId}; DELETE FROM QueuePredictions WHERE BranchId={siteId}; DELETE FROM FfbranchOperatingHours WHERE BranchId={siteId}");
            }
        }

        [Fact]
        public void UserDevices_AreRegisteredOnceAndUnregistered()
        {
            // A fresh address per run, so the Single and Any checks see only this test's rows.
            string email = NewName("v3") + "@example.com";
            try
            {
                Ok(HttpMethod.Post, "User/RegisterUserDevice", new { EmailAddress = email, DeviceId = "phone-1", MobileAppId = "app-1" });
                // Registering the same email and device again updates MobileAppId rather than
                // adding a row, as Single confirms.
                Ok(HttpMethod.Post, "User/RegisterUserDevice", new { EmailAddress = email, DeviceId = "phone-1", MobileAppId = "app-2" });
                using (var db = new RetailCamControlPanelContext())
                {
                    Assert.Equal("app-2", db.UserDevices.Single(d => d.EmailAddress == email).MobileAppId);
                }
                Ok(HttpMethod.Post, "User/UnregisterUserDevice", new { EmailAddress = email, DeviceId = "phone-1" });
                using (var db = new RetailCamControlPanelContext())
                {
                    Assert.False(db.UserDevices.Any(d => d.EmailAddress == email));
                }
            }
            finally
            {
                Sql("RetailCamControlPanel", $"DELETE FROM UserDevices WHERE EmailAddress='{email}'");
            }
        }

        private static HttpClient KeycloakAdmin()
        {
            // Requests a client-credentials token from the retailcam realm. The returned access
            // token becomes the bearer header of a client rooted at that realm's admin API.
            var form = new FormUrlEncodedContent(new Dictionary<string, string> { ["grant_type"] = "client_credentials", ["client_id"] = "test", ["client_secret"] = "test" });
            string token = (string)JObject.Parse(new HttpClient().PostAsync(Keycloak + "realms/retailcam/protocol/openid-connect/token", form).Result.Content.ReadAsStringAsync().Result)["access_token"];
            var client = new HttpClient { BaseAddress = new Uri(Keycloak + "admin/realms/retailcam/") };
            client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", token);
            return client;
        }

        private static void Post(HttpClient client, string path, object body)
        {
            // Disposes the response without checking its status, so creating a role or user that
            // already exists does not stop the test.
            client.PostAsync(path, new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json")).Result.Dispose();
        }

        private static string KeycloakRoles(HttpClient admin, string username)
        {
            // Finds the user by exact username and takes the first match's id. It returns that
            // user's realm role names sorted and joined by commas, so the result compares as one
            // string.
            string id = (string)JArray.Parse(admin.GetStringAsync("users?exact=true&username=" + username).Result)[0]["id"];
            return string.Join(",", JArray.Parse(admin.GetStringAsync($"users/{id}/role-mappings/realm").Result).Select(r => (string)r["name"]).OrderBy(n => n));
        }

        [Fact]
        public void Roles_PermissionsComeFromKeycloak_AndPatchRoleLeavesTheUserOnlyItsRole()
        {
            HttpClient admin = KeycloakAdmin();
            string role = NewName("role"), username = NewName("v3kc");
            // Creates a new role, its .view role and the three base roles. The base roles may
            // already exist from earlier runs, which Post ignores.
            foreach (string name in new[] { role, role + ".view", "admin", "user", "superadmin" })
            {
                Post(admin, "roles", new { name });
            }
            // Makes .view a composite of the new role; the permissions route must list exactly
            // those composites.
            Post(admin, $"roles/{role}/composites", new[] { new { name = role + ".view" } });
            Post(admin, "users", new { username });
            string id = (string)JArray.Parse(admin.GetStringAsync("users?exact=true&username=" + username).Result)[0]["id"];
            // In Keycloak the user holds user and the new role, while the local row below says
            // admin.
            Post(admin, $"users/{id}/role-mappings/realm", new[] { new { name = "user" }, new { name = role } });
            long userId = NewId();
            using (var db = new RetailCamControlPanelContext())
            {
                db.Users.Add(new RccpUsers { Id = userId, UserName = username, UserRole = "admin", CompanyCode = "V3" });
                db.SaveChanges();
            }
            try
            {
                Assert.Equal(new[] { role + ".view" }, Ok(HttpMethod.Get, $"Role/{role}/Permissions").Select(p => (string)p));
                Assert.Equal(HttpStatusCode.BadRequest, Send(HttpMethod.Get, $"Role/{role}.unknown/Permissions").StatusCode);
                // PatchRole swaps the Keycloak user role for the local UserRole, admin, and keeps
                // the custom role, leaving admin plus the role.
                Ok(HttpMethod.Get, $"User/{userId}/PatchRole");
                Assert.Equal(string.Join(",", new[] { "admin", role }.OrderBy(n => n)), KeycloakRoles(admin, username));
            }
            finally
            {
                Sql("RetailCamControlPanel", $"DELETE FROM Users WHERE Id={userId}");
            }
        }

        [Fact]
        public void PageAccessMigration_GivesEligibleUsersTheirPagesAndReportsThoseWithoutKeycloak()
        {
            HttpClient admin = KeycloakAdmin();
            foreach (string name in new[] { "admin", "user", "superadmin" })
            {
                Post(admin, "roles", new { name });
            }
            // Seeds three users of one company. Two have PatchToKcstate 2, one with a Keycloak
            // account and one without. The third has state 1 and must be skipped entirely,
            // appearing in neither result list.
            long companyId = NewId(), withAccount = NewId(), withoutAccount = NewId(), notEligible = NewId();
            string code = "V3M" + companyId, username = NewName("v3mig");
            Post(admin, "users", new { username });
            using (var db = new RetailCamControlPanelContext())
            {
                db.Companies.Add(new RccpCompanies { Id = companyId, CompanyName = "V3 Migrated", CompanyCode = code, FensaTix = true });
                db.CompanySettings.Add(new CompanySettings { CompanyId = companyId, AccType = 0 });
                db.Users.Add(new RccpUsers { Id = withAccount, UserName = username, UserRole = "user", CompanyCode = code, PatchToKcstate = 2 });
                db.Users.Add(new RccpUsers { Id = withoutAccount, UserName = NewName("v3none"), UserRole = "user", CompanyCode = code, PatchToKcstate = 2 });
                db.Users.Add(new RccpUsers { Id = notEligible, UserName = NewName("v3old"), UserRole = "user", CompanyCode = code, PatchToKcstate = 1 });
                // The only old page-access row belongs to the user with an account.
                db.FfpageAccesses.Add(new FfpageAccesses { UserId = withAccount, Page = 4, DefaultUserAccess = true });
                db.SaveChanges();
            }
            try
            {
                // Called directly for one company; the result holds one detail entry listing the
                // users patched and those refused, each with a reason.
                var result = new PageAccessManager().PatchUserPageAccessByCompany(companyId);
                var detail = result.Companies.Single();
                Assert.Equal(new[] { withAccount }, detail.SuccessPatchUsers.Select(u => u.UserId));
                Assert.Equal("User not exists in Keycloak", detail.UnsuccessPatchUsers.Single(u => u.UserId == withoutAccount).Reason);
                Assert.DoesNotContain(detail.UnsuccessPatchUsers, u => u.UserId == notEligible);

                // The retail pages with a permission go to the company; the user keeps its v8 report page and gets the
                // page every user sees.
                var pageManager = new PageManager();
                Assert.Contains("report", ((IEnumerable<FensaTix.v3.Domain.Objects.Page>)pageManager.GetCompanyAccessiblePages(companyId)).Select(p => p.Id));
                Assert.Equal(new[] { "dashboard", "report" }, pageManager.GetUserAccessiblePages(new FensaTix.v3.Domain.Objects.User(withAccount)).Select(p => p.Id).OrderBy(i => i));
                // The migration leaves the Keycloak roles at user alone.
                Assert.Equal("user", KeycloakRoles(admin, username));
                using var db = new RetailCamControlPanelContext();
                // Both the migrated user and the company are switched to the v9 layout.
                Assert.True(db.Users.Single(u => u.Id == withAccount).ViewV9layout);
                Assert.True(db.CompanySettings.Single(s => s.CompanyId == companyId).ViewV9layout);
            }
            finally
            {
                Sql("RetailCamControlPanel", $"DELETE FROM Companies WHERE Id={companyId}; DELETE FROM CompanySettings WHERE CompanyId={companyId}; " +
                    $"DELETE FROM Users WHERE CompanyCode='{code}'; DELETE FROM FfpageAccesses WHERE UserId={withAccount}; " +
                    $"DELETE FROM PageAccesses WHERE CompanyId={companyId} OR UserId IN ({withAccount},{withoutAccount})");
            }
        }

        [Fact]
        public void EntityRemark_OnADevice_KeepsWhereTheDeviceWasAllocated()
        {
            var (serial, branchId) = SeedDevice("4.6.2", "p20");
            string remarkId = null;
            try
            {
                // Adding a Device remark records the branch the device was allocated to at that
                // moment, read back by remark id through EntityRemarkFactory.
                var remark = new EntityRemarkManager().AddEntityRemark(new EntityRemarkVM { EntityType = "Device", EntityTypeId = serial, Remark = "Lens cleaned", UserId = 5, UserType = "Tuner" });
                remarkId = remark.Id;
                var detail = (DeviceRemarkDetail)FensaTix.v3.Domain.Services.EntityRemarkFactory.GetInstance(remarkId).Detail;
                Assert.Equal(branchId, detail.CurrentAllocatedBranchId);
                // A Site remark with no EntityTypeId throws a plain Exception, which Assert.Throws
                // matches by exact type.
                Assert.Throws<Exception>(() => new EntityRemarkManager().AddEntityRemark(new EntityRemarkVM { EntityType = "Site", UserId = 5 }));
            }
            finally
            {
                RemoveDevice(serial);
                Sql("remark", $"DELETE FROM entity_remark WHERE EntityTypeId='{serial}'; DELETE FROM device_remark_detail WHERE EntityRemarkId='{remarkId}'");
            }
        }

        [Fact]
        public void RecipientLists_AreTheCompanysCubeRows_FilteredByTheCallersToken()
        {
            var (serverGuid, companyId, resellerId) = SeedCompany();
            // Seeds three cube rows: two under the reseller id with EntityType 2 and 1, and one
            // under company 1. A reseller token must see only its own row with EntityType 2.
            Sql("cubejs", $"INSERT INTO recipient_group_list (ContactId, Name, GroupId, EntityType, CompanyId) VALUES (1, 'Ann', 10, 2, '{resellerId}'), (2, 'Bob', 10, 1, '{resellerId}'), (3, 'Cid', 11, 2, '1')");
            try
            {
                string token = AreasApiTests.HexToken(new AccessToken { Role = "reseller", ResellerID = resellerId, CompanyID = companyId, ServerGUID = serverGuid });
                // Called directly with default load options; total reports the count after the
                // token filter, here 1.
                var contacts = new CompanyManager().GetSelectedRecipientGroup(new DataSourceLoadOptions(), out int total, token).ToList();
                Assert.Equal(new[] { "Ann" }, contacts.Select(c => c.Name));
                Assert.Equal(1, total);
            }
            finally
            {
                RemoveCompany(serverGuid, companyId, resellerId);
                Sql("cubejs", $"DELETE FROM recipient_group_list WHERE CompanyId='{resellerId}' OR ContactId=3");
            }
        }
    }
}
