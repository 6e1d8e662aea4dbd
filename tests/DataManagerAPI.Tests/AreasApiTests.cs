/*
 * Runs end-to-end checks of the API and v2 area endpoints by seeding one throwaway company into
 * the RetailCamControlPanel database and calling the running program through the shared fixture's
 * HttpClient. Each test builds a Site. Its constructor writes the branch, areas, links, gateway
 * rows and device row, and its Dispose deletes them when the test's using scope ends. Site.Token
 * packs the company and server ids into an AccessToken, HexToken turns that into the header value,
 * and Get and Post attach it and parse the reply. Assertions read Status, Message and Data from
 * the JSON body rather than the HTTP status code.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Text;
using DataManagerAPI.Databases.RetailCamControlPanel;
using DataManagerAPI.ViewModels;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace DataManagerAPI.Tests
{
    /// <summary>
    /// The API and Areas controllers (sign-in on the program's own address, then its own gateway sets) and the
    /// area / area group type delete checks, over HTTP against the running program.
    /// </summary>
    [Collection("Program")]
    public class AreasApiTests
    {
        /// <summary>
        /// Supplied by xUnit for the Program collection, so every class in that collection shares
        /// one running program and client, and their tests do not run in parallel with one another.
        /// </summary>
        private readonly ProgramFixture program;

        public AreasApiTests(ProgramFixture program)
        {
            this.program = program;
        }

        /// <summary>
        /// Serializes the token to JSON, takes its UTF-16 little-endian bytes and writes them as
        /// uppercase hex, so each character costs four hex digits; for example "{" becomes "7B00".
        /// </summary>
        internal static string HexToken(AccessToken token)
        {
            return Convert.ToHexString(Encoding.Unicode.GetBytes(JsonConvert.SerializeObject(token)));
        }

        /// <summary>
        /// A company on this server with one branch, a group area holding a door area, a device on the door and a
        /// group type used by the group area; both the gateway's server-wide sets and the rows it trims by.
        /// </summary>
        private sealed class Site : IDisposable
        {
            /// <summary>
            /// Random.Shared.Next gives 0 to 9,999,999, so ids fall between 910,000,000 and
            /// 919,999,999, and every row the Site writes or deletes is keyed to this value.
            /// </summary>
            public readonly long CompanyId = 910000000L + Random.Shared.Next(10000000);
            /// <summary>
            /// A fresh server id keeps the gateway's server-wide sets limited to this Site's rows,
            /// which the Assert.Single checks rely on.
            /// </summary>
            public readonly string ServerGuid = Guid.NewGuid().ToString();
            public readonly Ffbranches Branch;
            public readonly Ffareas Hall;
            public readonly Ffareas Door;
            public readonly Guid UsedGroupType = Guid.NewGuid();
            public readonly Guid FreeGroupType = Guid.NewGuid();
            public readonly string Serial;

            public Site()
            {
                // For example, company 910000042 gives the serial "S910000042", shared by the
                // linkage view row and the device row.
                Serial = "S" + CompanyId;
                using var db = new RetailCamControlPanelContext();
                Branch = new Ffbranches { CompanyId = CompanyId, BranchCode = "B" + CompanyId, BranchName = "Branch " + CompanyId };
                db.Ffbranches.Add(Branch);
                db.AreaGroupTypes.AddRange(new AreaGroupTypes { Id = UsedGroupType, CompanyId = CompanyId }, new AreaGroupTypes { Id = FreeGroupType, CompanyId = CompanyId });
                // Saved before the areas are built so that Branch.Id holds the stored key when it
                // is copied into BranchId.
                db.SaveChanges();
                Hall = new Ffareas { BranchId = Branch.Id, Name = "Hall", AreaCode = "H", AreaType = 3, AreaGroupTypeId = UsedGroupType };
                Door = new Ffareas { BranchId = Branch.Id, Name = "Door", AreaCode = "D", AreaType = 1 };
                db.Ffareas.AddRange(Hall, Door);
                // The second save fills Hall.Id and Door.Id, which the grouping, link and gateway
                // rows below need.
                db.SaveChanges();
                db.AreaGroupingConfigurations.Add(new AreaGroupingConfigurations { ParentAreaId = Hall.Id, ChildAreaId = Door.Id });
                // The company id doubles as the camera id, which is why the delete check expects
                // CompanyId in the door's Devices list.
                db.AreaCameraLinks.Add(new AreaCameraLinks { AreaId = Door.Id, CameraId = CompanyId });
                db.AllServerBranches.Add(new AllServerBranches { CompanyId = CompanyId, ServerGuid = ServerGuid, BranchId = Branch.Id, BranchName = Branch.BranchName, BranchCode = Branch.BranchCode,
                    SiteVerifiedDate = DateTime.UtcNow, UpdatedDateTime = DateTime.UtcNow });
                db.AllServerAreas.AddRange(new AllServerAreas { CompanyId = CompanyId, ServerGuid = ServerGuid, BranchId = Branch.Id, AreaId = Hall.Id, AreaName = "Hall", AreaCode = "H" },
                    new AllServerAreas { CompanyId = CompanyId, ServerGuid = ServerGuid, BranchId = Branch.Id, AreaId = Door.Id, AreaName = "Door", AreaCode = "D" });
                // Gives the door its one device with RoiId 2, which ApiAreas reads back from the
                // area's device entry.
                db.AreaCameraLinkageView.Add(new AreaCameraLinkageView { CompanyId = CompanyId, BranchId = Branch.Id, AreaId = Door.Id, AreaType = 1, CameraId = CompanyId, CameraSerial = Serial, CameraName = "Door cam", RoiId = 2 });
                // A verified device with a fixed tuned date that both the Devices and Sites
                // answers must echo.
                db.DeviceListView.Add(new DeviceListView { Serial = Serial, CameraName = "Door cam", ServerGuid = ServerGuid, CompanyId = CompanyId, BranchId = Branch.Id, IsVerified = true,
                    TunedDate = new DateTime(2025, 5, 1, 10, 0, 0) });
                db.SaveChanges();
            }

            public string Token(DateTime expiration = default)
            {
                // With no argument, Expiration keeps DateTime's default value, which the expiry
                // test shows is taken as a token that never expires.
                return HexToken(new AccessToken { UserID = 1, Role = "admin", CompanyID = CompanyId, ServerGUID = ServerGuid, Expiration = expiration });
            }

            public void Dispose()
            {
                // Deletes the linking rows first, then the areas, group types and branch. Each set
                // is picked by this company or these two area ids, and all of it is committed in
                // one SaveChanges.
                using var db = new RetailCamControlPanelContext();
                long[] areaIds = { Hall.Id, Door.Id };
                // Filtering on ParentAreaId is enough because only the hall is ever a parent here.
                db.AreaGroupingConfigurations.RemoveRange(db.AreaGroupingConfigurations.Where(w => areaIds.Contains(w.ParentAreaId)));
                db.AreaCameraLinks.RemoveRange(db.AreaCameraLinks.Where(w => areaIds.Contains(w.AreaId)));
                db.AllServerBranches.RemoveRange(db.AllServerBranches.Where(w => w.CompanyId == CompanyId));
                db.AllServerAreas.RemoveRange(db.AllServerAreas.Where(w => w.CompanyId == CompanyId));
                db.AreaCameraLinkageView.RemoveRange(db.AreaCameraLinkageView.Where(w => w.CompanyId == CompanyId));
                db.DeviceListView.RemoveRange(db.DeviceListView.Where(w => w.CompanyId == CompanyId));
                db.Ffareas.RemoveRange(db.Ffareas.Where(w => areaIds.Contains(w.Id)));
                db.AreaGroupTypes.RemoveRange(db.AreaGroupTypes.Where(w => w.CompanyId == CompanyId));
                db.Ffbranches.RemoveRange(db.Ffbranches.Where(w => w.Id == Branch.Id));
                db.SaveChanges();
            }
        }

        private JObject Get(string path, string aToken)
        {
            var request = new HttpRequestMessage(HttpMethod.Get, path);
            // A null token leaves the header out, which is how the tests reach the missing-token
            // replies.
            if (aToken != null)
            {
                request.Headers.Add("AToken", aToken);
            }
            // Blocks on Result and parses the body as a JSON object whatever the HTTP status, so a
            // reply that is not JSON throws here instead of failing an assertion.
            return JObject.Parse(program.Client.SendAsync(request).Result.Content.ReadAsStringAsync().Result);
        }

        private JObject Post(string path, string aToken)
        {
            // No body is sent; every parameter travels in the query string.
            var request = new HttpRequestMessage(HttpMethod.Post, path);
            if (aToken != null)
            {
                request.Headers.Add("AToken", aToken);
            }
            return JObject.Parse(program.Client.SendAsync(request).Result.Content.ReadAsStringAsync().Result);
        }

        [Fact]
        public void ApiDevices_ListsTheCompanysDevicesOnThisServer()
        {
            using var site = new Site();
            // The token expires an hour from now, so it is still valid.
            JObject answer = Get("API/Devices", site.Token(DateTime.UtcNow.AddHours(1)));

            Assert.Equal(200, (int)answer["Status"]);
            // Fails if any other device row for this company and server shows up.
            var device = Assert.Single((JArray)answer["Data"]);
            Assert.Equal(site.Serial, (string)device["Serial"]);
            Assert.Equal(new DateTime(2025, 5, 1, 10, 0, 0), ((DateTime)device["TunedDate"]));
        }

        [Fact]
        public void ApiAreas_GivesEachAreaItsDevicesAndChildAreas()
        {
            using var site = new Site();
            JObject answer = Get("API/Areas", site.Token());

            Assert.Equal(200, (int)answer["Status"]);
            // Keyed by AreaId; ToDictionary throws if the answer repeats an area.
            var areas = ((JArray)answer["Data"]).ToDictionary(a => (long)a["AreaId"]);
            Assert.Equal(new[] { site.Door.Id }, areas[site.Hall.Id]["ChildAreas"].Select(c => (long)c));
            // The hall has no camera link of its own, so its device list is empty even though its
            // child door has one.
            Assert.Empty(areas[site.Hall.Id]["Devices"]);
            Assert.Equal(site.Serial, (string)areas[site.Door.Id]["Devices"].Single()["CameraSerial"]);
            Assert.Equal(2, (int)areas[site.Door.Id]["Devices"].Single()["RoiId"]);
        }

        [Fact]
        public void ApiSites_GivesEachBranchItsDevicesAndTunedDate()
        {
            using var site = new Site();
            JObject answer = Get("API/Sites", site.Token());

            Assert.Equal(200, (int)answer["Status"]);
            var branch = Assert.Single((JArray)answer["Data"]);
            Assert.Equal(site.Branch.Id, (long)branch["BranchId"]);
            Assert.Equal(new DateTime(2025, 5, 1, 10, 0, 0), (DateTime)branch["TunedDate"]);
            Assert.Equal(site.Serial, (string)branch["Devices"].Single()["Serial"]);
        }

        [Fact]
        public void ApiActions_RefuseAnExpiredToken_AndTakeOneWithoutExpiration()
        {
            using var site = new Site();

            // Expired a minute ago, so the gateway answers 401 with its expiry message.
            JObject expired = Get("API/Sites", site.Token(DateTime.UtcNow.AddMinutes(-1)));
            Assert.Equal(401, (int)expired["Status"]);
            Assert.Equal("Access Token has expired.", (string)expired["Message"]);
            // No AToken header at all.
            Assert.Equal(401, (int)Get("API/Devices", null)["Status"]);
            // A token issued without an expiration carries the default date, and does not expire.
            Assert.Equal(200, (int)Get("API/Sites", site.Token(default))["Status"]);
        }

        [Fact]
        public void V2Areas_ListsTheAreasWithLowerCaseKeys()
        {
            using var site = new Site();
            // The v2 route returns the same area data but with camelCase property names.
            JObject answer = Get("api/v2/Areas", site.Token());

            Assert.Equal(200, (int)answer["Status"]);
            var door = ((JArray)answer["Data"]).Single(a => (long)a["areaId"] == site.Door.Id);
            Assert.Equal("Door", (string)door["areaName"]);
            Assert.Equal(site.Serial, (string)door["devices"].Single()["cameraSerial"]);
        }

        [Fact]
        public void DeleteAreaConfirmation_NamesWhatHangsOnTheArea()
        {
            using var site = new Site();

            // Without AreaType the check uses its default type, which matches the hall, and it
            // conflicts because the door is grouped under it.
            JObject hall = Post($"api/v2/DeleteAreaConfirmation?AreaId={site.Hall.Id}", site.Token());
            Assert.Equal(409, (int)hall["Status"]);
            Assert.Equal(new[] { site.Door.Id }, hall["Data"]["ChildAreas"].Select(c => (long)c));

            // The door needs AreaType=1 to be found; its Devices list holds the camera id, and
            // ParentAreas comes from the grouping row.
            JObject door = Post($"api/v2/DeleteAreaConfirmation?AreaId={site.Door.Id}&AreaType=1", site.Token());
            Assert.Equal(409, (int)door["Status"]);
            Assert.Equal(new[] { site.CompanyId }, door["Data"]["Devices"].Select(c => (long)c));
            Assert.Equal(new[] { site.Hall.Id }, door["Data"]["ParentAreas"].Select(c => (long)c));
        }

        [Fact]
        public void DeleteAreaConfirmation_ClearsAFreeArea_AndRefusesUnknownAreasAndMissingTokens()
        {
            using var site = new Site();
            using (var db = new RetailCamControlPanelContext())
            {
                // Removing the grouping row leaves the hall with no children, so nothing blocks
                // its deletion.
                db.AreaGroupingConfigurations.RemoveRange(db.AreaGroupingConfigurations.Where(w => w.ParentAreaId == site.Hall.Id));
                db.SaveChanges();
            }

            Assert.Equal(200, (int)Post($"api/v2/DeleteAreaConfirmation?AreaId={site.Hall.Id}", site.Token())["Status"]);
            // The door is of type 1, not the default 3.
            Assert.Equal(404, (int)Post($"api/v2/DeleteAreaConfirmation?AreaId={site.Door.Id}", site.Token())["Status"]);
            // The same free area without a token is refused before any lookup.
            Assert.Equal(401, (int)Post($"api/v2/DeleteAreaConfirmation?AreaId={site.Hall.Id}", null)["Status"]);
        }

        [Fact]
        public void DeleteAreaGroupTypeConfirmation_RefusesAGroupTypeInUse_AndClearsAFreeOne()
        {
            using var site = new Site();

            // The hall references UsedGroupType, so Data lists the areas that use it and the
            // hall's Id is the only entry.
            JObject used = Post($"api/v2/DeleteAreaGroupTypeConfirmation?AreaGroupTypeId={site.UsedGroupType}", site.Token());
            Assert.Equal(409, (int)used["Status"]);
            Assert.Equal(site.Hall.Id, (long)used["Data"].Single()["Id"]);
            Assert.Equal(200, (int)Post($"api/v2/DeleteAreaGroupTypeConfirmation?AreaGroupTypeId={site.FreeGroupType}", site.Token())["Status"]);
            // A group type id that was never stored gives 404 rather than 200.
            Assert.Equal(404, (int)Post($"api/v2/DeleteAreaGroupTypeConfirmation?AreaGroupTypeId={Guid.NewGuid()}", site.Token())["Status"]);
        }

        [Fact]
        public void Stat_AnswersTrue()
        {
            // Stat answers with plain text, not the JSON envelope, so it is read as a string
            // instead of through Get.
            Assert.Equal("true", program.Client.GetStringAsync("api/v2/Stat").Result);
        }
    }
}
