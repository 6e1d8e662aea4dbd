using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using DataManagerAPI.Databases.RetailCamControlPanel;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace DataManagerAPI.Tests
{
    /// <summary>
    /// The program as started: sign-in, the global authorize filter, the rccp_odi route, GraphQL and the Global middleware.
    /// </summary>
    [Collection("Program")]
    public class ProgramTests
    {
        private readonly ProgramFixture program;

        public ProgramTests(ProgramFixture program)
        {
            this.program = program;
        }

        private static string Unique(string prefix)
        {
            return prefix + Guid.NewGuid().ToString("N").Substring(0, 10);
        }

        private static JObject Json(HttpResponseMessage response)
        {
            string body = response.Content.ReadAsStringAsync().Result;
            Assert.True(response.IsSuccessStatusCode, response.StatusCode + " " + body);
            return JObject.Parse(body);
        }

        private JObject GraphQL(string query)
        {
            var content = new StringContent(JsonConvert.SerializeObject(new { query }), Encoding.UTF8, "application/json");
            JObject answer = Json(program.Client.PostAsync("graphql", content).Result);
            Assert.Null(answer["errors"]);
            return (JObject)answer["data"];
        }

        [Fact]
        public void AuthorizedActionsAnswer401WithoutAJwtAndAnswerWithOne()
        {
            Assert.Equal(HttpStatusCode.Unauthorized, program.Client.GetAsync("rccp_odi/Companies").Result.StatusCode);
            Assert.Equal(HttpStatusCode.OK, program.Authorized().GetAsync("rccp_odi/Companies").Result.StatusCode);
        }

        [Fact]
        public void SignInGivesAJwtThatTheProgramAccepts()
        {
            string jwt = Json(program.Client.GetAsync("Account/AuthorizeUser?internalToken=test").Result)["jwtToken"].ToString();
            var request = new HttpRequestMessage(HttpMethod.Get, "rccp_odi/Ffbranches?$top=1");
            request.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", jwt);
            Assert.Equal(HttpStatusCode.OK, program.Client.SendAsync(request).Result.StatusCode);
        }

        [Fact]
        public void MetadataListsTheEntitySets()
        {
            string metadata = program.Authorized().GetStringAsync("rccp_odi/$metadata").Result;
            Assert.Contains("EntitySet Name=\"Ffbranches\"", metadata);
            Assert.Contains("EntitySet Name=\"AllServerBranchesTest\"", metadata);
        }

        [Fact]
        public void QueryOptionsFilterOrderAndCountInsertedRows()
        {
            string code = Unique("Q");
            using (var db = new RetailCamControlPanelContext())
            {
                db.Companies.AddRange(new Companies { CompanyName = "B", CompanyCode = code + "1" }, new Companies { CompanyName = "A", CompanyCode = code + "2" },
                    new Companies { CompanyName = "C", CompanyCode = code + "3" });
                db.SaveChanges();
            }
            JObject answer = Json(program.Authorized().GetAsync($"rccp_odi/Companies?$filter=startswith(CompanyCode,'{code}') and CompanyName ne 'C'&$orderby=CompanyName&$count=true&$select=CompanyName").Result);
            Assert.Equal(2, (int)answer["@odata.count"]);
            Assert.Equal(new[] { "A", "B" }, answer["value"].Select(v => (string)v["CompanyName"]));
        }

        [Fact]
        public void WrittenSetTakesPostPatchAndDelete()
        {
            HttpClient client = program.Authorized();
            var created = Json(client.PostAsync("rccp_odi/Products", new StringContent("{\"CompanyId\": 41}", Encoding.UTF8, "application/json")).Result);
            long id = (long)created["value"][0]["Id"];

            var patch = new HttpRequestMessage(HttpMethod.Patch, $"rccp_odi/Products({id})") { Content = new StringContent("{\"CompanyId\": 42}", Encoding.UTF8, "application/json") };
            Assert.Equal(HttpStatusCode.NoContent, client.SendAsync(patch).Result.StatusCode);
            Assert.Equal(42, (int)Json(client.GetAsync($"rccp_odi/Products?$filter=Id eq {id}").Result)["value"][0]["CompanyId"]);

            Assert.Equal(HttpStatusCode.NoContent, client.DeleteAsync($"rccp_odi/Products({id})").Result.StatusCode);
            Assert.Empty(Json(client.GetAsync($"rccp_odi/Products?$filter=Id eq {id}").Result)["value"]);
            Assert.Equal(HttpStatusCode.NotFound, client.DeleteAsync($"rccp_odi/Products({id})").Result.StatusCode);
        }

        [Fact]
        public void CompaniesQueryAnswersWithBranchesAndDevices()
        {
            string code = Unique("G");
            long companyId;
            using (var db = new RetailCamControlPanelContext())
            {
                var company = new Companies { CompanyName = "GraphQL company", CompanyCode = code };
                db.Companies.Add(company);
                db.SaveChanges();
                companyId = company.Id;
                var branch = new Ffbranches { CompanyId = companyId, BranchName = "North", BranchCode = code + "-N", Timezone = "UTC" };
                db.Ffbranches.Add(branch);
                db.SaveChanges();
                db.Ffcameras.Add(new Ffcameras { BranchId = branch.Id, CompanyCode = code, CameraName = "Door", Serial = code + "-S1" });
                db.SaveChanges();
            }
            JObject data = GraphQL($"{{ companies(companyCode: \"{code}\") {{ count company {{ id companyName branches {{ count branch {{ branchName devices {{ count device {{ serial cameraName }} }} }} }} }} }} }}");
            JToken companyNode = data["companies"]["company"].Single();
            Assert.Equal(companyId, (long)companyNode["id"]);
            JToken branchNode = companyNode["branches"]["branch"].Single();
            Assert.Equal("North", (string)branchNode["branchName"]);
            Assert.Equal(code + "-S1", (string)branchNode["devices"]["device"].Single()["serial"]);
        }

        [Fact]
        public void DeviceHealthCheckQueryAnswersFromDruid()
        {
            string serial = Unique("HC");
            using (var connection = new MySqlConnection("Server=127.0.0.1;Database=druid;Uid=dbuser;Pwd=DataManager-Sample-1"))
            {
                connection.Open();
                var insert = new MySqlCommand("INSERT INTO `device-health-check-log` (__time, Serial, HealthCheckType, HealthCheckInfo, UploadedUTCDateTime, UploadedLocalDateTime) " +
                    "VALUES (@time, @serial, 'Storage', @info, '2026-01-02 03:04:05', '2026-01-02 11:04:05')", connection);
                insert.Parameters.AddWithValue("@serial", serial);
                foreach (var (time, info) in new[] { (new DateTime(2026, 1, 2), 30.0), (new DateTime(2026, 1, 3), 80.0) })
                {
                    insert.Parameters.Clear();
                    insert.Parameters.AddWithValue("@serial", serial);
                    insert.Parameters.AddWithValue("@time", time);
                    insert.Parameters.AddWithValue("@info", info);
                    insert.ExecuteNonQuery();
                }
            }
            JObject data = GraphQL($"{{ deviceHealthCheck(serial: \"{serial}\", healthCheckInfo: \">= 50\") {{ count data {{ serial healthCheckInfo }} }} }}");
            Assert.Equal(1, (int)data["deviceHealthCheck"]["count"]);
            Assert.Equal(80.0, (double)data["deviceHealthCheck"]["data"].Single()["healthCheckInfo"]);
        }

        [Fact]
        public void OperatingHourQueryAnswersFromTheOdataRoute()
        {
            long branchId = new Random().Next(1_000_000, 2_000_000_000);
            using (var db = new RetailCamControlPanelContext())
            {
                db.FfbranchOperatingHours.AddRange(
                    new FfbranchOperatingHours { BranchId = branchId, Day = 1, StartTime = new DateTime(2026, 1, 1, 9, 0, 0), EndTime = new DateTime(2026, 1, 1, 18, 0, 0) },
                    new FfbranchOperatingHours { BranchId = branchId, Day = 7, IsDayOff = true, StartTime = new DateTime(2026, 1, 1), EndTime = new DateTime(2026, 1, 1) });
                db.SaveChanges();
            }
            JObject data = GraphQL($"{{ operatingHour(branchId: {branchId}) {{ branchId isDayOff }} }}");
            Assert.Equal(new[] { false, true }, data["operatingHour"].Select(h => (bool)h["isDayOff"]).OrderBy(b => b));
            Assert.All(data["operatingHour"], h => Assert.Equal(branchId, (long)h["branchId"]));
        }

        [Fact]
        public void RequestsPassThroughGlobalWithOrWithoutADecodableToken()
        {
            var request = new HttpRequestMessage(HttpMethod.Get, "Account/AuthorizeUser?internalToken=test");
            request.Headers.Add("AccessToken", "not-hex");
            Assert.Equal(HttpStatusCode.OK, program.Client.SendAsync(request).Result.StatusCode);
        }
    
        private HttpRequestMessage GatewayRequest(HttpMethod method, string path, string accessToken, string json = null)
        {
            var request = new HttpRequestMessage(method, path);
            request.Headers.Add("AccessToken", Convert.ToHexString(Encoding.Unicode.GetBytes(accessToken)));
            if (json != null)
            {
                request.Content = new StringContent(json, Encoding.UTF8, "application/json");
            }
            return request;
        }

        [Fact]
        public void GatewayReadsEveryRowForSuperadminAndTrimsOtherCompaniesForATenant()
        {
            long tenant = new Random().Next(1_000_000, 2_000_000_000), other = tenant + 1;
            using (var db = new RetailCamControlPanelContext())
            {
                db.Ffbranches.AddRange(new Ffbranches { CompanyId = tenant, BranchName = "Mine" }, new Ffbranches { CompanyId = other, BranchName = "Theirs" });
                db.SaveChanges();
            }
            string path = $"Odata/FFBranches?$filter=CompanyId eq {tenant} or CompanyId eq {other}&$orderby=CompanyId";
            JObject all = Json(program.Client.SendAsync(GatewayRequest(HttpMethod.Get, path, "{\"Role\":\"superadmin\",\"CompanyID\":1}")).Result);
            Assert.Equal(new[] { "Mine", "Theirs" }, all["value"].Select(v => (string)v["BranchName"]));
            JObject mine = Json(program.Client.SendAsync(GatewayRequest(HttpMethod.Get, path, $"{{\"Role\":\"user\",\"CompanyID\":{tenant}}}")).Result);
            Assert.Equal(new[] { "Mine" }, mine["value"].Select(v => (string)v["BranchName"]));
        }

        [Fact]
        public void GatewayWritesThroughTheOdataRoute()
        {
            string token = "{\"Role\":\"superadmin\",\"CompanyID\":1}";
            long id = (long)Json(program.Client.SendAsync(GatewayRequest(HttpMethod.Post, "Odata/PostProducts", token, "{\"CompanyId\": 51}")).Result)["value"][0]["Id"];
            Assert.Equal(HttpStatusCode.NoContent, program.Client.SendAsync(GatewayRequest(HttpMethod.Patch, "Odata/UpdateProducts", token, $"{{\"Id\": {id}, \"CompanyId\": 52}}")).Result.StatusCode);
            Assert.Equal(52, (int)Json(program.Client.SendAsync(GatewayRequest(HttpMethod.Get, $"Odata/GetProducts?$filter=Id eq {id}", token)).Result)["value"].Single()["CompanyId"]);
            Assert.Equal(HttpStatusCode.NoContent, program.Client.SendAsync(GatewayRequest(HttpMethod.Delete, "Odata/DeleteProducts", token, $"{{\"Id\": {id}}}")).Result.StatusCode);
            Assert.Empty(Json(program.Client.SendAsync(GatewayRequest(HttpMethod.Get, $"Odata/GetProducts?$filter=Id eq {id}", token)).Result)["value"]);
        }

        [Fact]
        public void GatewayWritesOfATenantReachOnlyItsOwnCompanysRows()
        {
            long tenant = new Random().Next(1_000_000, 2_000_000_000), other = tenant + 1;
            string superadmin = "{\"Role\":\"superadmin\",\"CompanyID\":1}", user = $"{{\"Role\":\"user\",\"CompanyID\":{tenant},\"CompanyCode\":\"C{tenant}\"}}";
            var myBranch = new Ffbranches { CompanyId = tenant, BranchName = "Mine" };
            var theirBranch = new Ffbranches { CompanyId = other, BranchName = "Theirs" };
            using (var db = new RetailCamControlPanelContext())
            {
                db.Ffbranches.AddRange(myBranch, theirBranch);
                db.SaveChanges();
            }
            HttpStatusCode Send(HttpMethod method, string set, string token, string json) => program.Client.SendAsync(GatewayRequest(method, "Odata/" + (method == HttpMethod.Post ? "Post" : method == HttpMethod.Patch ? "Update" : "Delete") + set, token, json)).Result.StatusCode;
            long Post(string set, string json) => (long)Json(program.Client.SendAsync(GatewayRequest(HttpMethod.Post, "Odata/Post" + set, superadmin, json)).Result)["value"][0]["Id"];
            string Company(long id) => $"{{\"CompanyId\": {id}}}";
            string Branch(Ffbranches branch) => $"{{\"BranchId\": {branch.Id}}}";
            var sets = new (string Set, long Mine, long Theirs)[]
            {
                ("Locations", Post("Locations", Company(tenant)), Post("Locations", Company(other))),
                ("ProductBrands", Post("ProductBrands", Company(tenant)), Post("ProductBrands", Company(other))),
                ("ProductCategories", Post("ProductCategories", Company(tenant)), Post("ProductCategories", Company(other))),
                ("Products", Post("Products", Company(tenant)), Post("Products", Company(other))),
                ("FfvideoSchedules", Post("FfvideoSchedules", $"{{\"CompanyCode\": \"C{tenant}\"}}"), Post("FfvideoSchedules", $"{{\"CompanyCode\": \"C{other}\"}}")),
                ("Ffareas", Post("Ffareas", Branch(myBranch)), Post("Ffareas", Branch(theirBranch))),
                ("FfbranchOperatingHours", Post("FfbranchOperatingHours", Branch(myBranch)), Post("FfbranchOperatingHours", Branch(theirBranch))),
            };
            foreach (var (set, mine, theirs) in sets)
            {
                Assert.Equal(HttpStatusCode.Unauthorized, Send(HttpMethod.Patch, set, user, $"{{\"Id\": {theirs}}}"));
                Assert.Equal(HttpStatusCode.Unauthorized, Send(HttpMethod.Delete, set, user, $"{{\"Id\": {theirs}}}"));
                Assert.Single(Json(program.Client.SendAsync(GatewayRequest(HttpMethod.Get, $"Odata/{(set == "Ffareas" ? "" : "Get")}{set}?$filter=Id eq {theirs}", superadmin)).Result)["value"]);
                Assert.Equal(HttpStatusCode.NoContent, Send(HttpMethod.Patch, set, user, $"{{\"Id\": {mine}}}"));
                Assert.Equal(HttpStatusCode.NoContent, Send(HttpMethod.Delete, set, user, $"{{\"Id\": {mine}}}"));
                Assert.Equal(HttpStatusCode.NoContent, Send(HttpMethod.Delete, set, superadmin, $"{{\"Id\": {theirs}}}"));
            }
            Assert.Equal(HttpStatusCode.Unauthorized, Send(HttpMethod.Post, "Locations", user, Company(other)));
            Assert.Equal(HttpStatusCode.OK, Send(HttpMethod.Post, "Locations", user, Company(tenant)));
        }

        [Fact]
        public void GatewayExportsTheSiteViewToAServedExcelFile()
        {
            string token = "{\"Role\":\"superadmin\",\"CompanyID\":1,\"CompanyName\":\"Export\",\"UserName\":\"exampleowner\"}";
            JObject export = Json(program.Client.SendAsync(GatewayRequest(HttpMethod.Get, "Odata/AllServerBranchView?$top=5&export=true", token)).Result);
            byte[] file = program.Client.GetByteArrayAsync((string)export["FilePath"]).Result;
            Assert.Equal("PK", Encoding.ASCII.GetString(file, 0, 2));
        }
}
}
