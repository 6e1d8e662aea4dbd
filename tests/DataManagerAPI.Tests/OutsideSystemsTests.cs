/*
 * Drives the program's routes over HTTP and checks the results both in its JSON answers and in the
 * outside systems behind it. Each test seeds its own rows through Sql, using Unique or UniqueId
 * names so that runs and tests do not collide. Each test then calls a route through program.Client
 * and removes what it seeded in a finally block. Get and Post throw on any non-success status.
 * Tests that assert HTTP error codes therefore send requests directly, and failure cases otherwise
 * show up as IsSuccessful false or as a Status field in a 2xx body.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using DataManagerAPI.ViewModels;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;
using static DataManagerAPI.Tests.OutsideSystemsFixture;

namespace DataManagerAPI.Tests
{
    /// <summary>
    /// The outside-system jobs through the running program: MinIO (moto_server), TB (ThingsBoard stand-in), Airbyte,
    /// Heroic (WordPress stand-in) and Doris (Presto stand-in, MariaDB).
    /// </summary>
    [Collection("Program")]
    public class OutsideSystemsTests : IClassFixture<OutsideSystemsFixture>
    {
        /// <summary>
        /// Comes from the "Program" collection, so every test class in that collection shares one
        /// running program; outside is one instance for this class.
        /// </summary>
        private readonly ProgramFixture program;
        private readonly OutsideSystemsFixture outside;

        public OutsideSystemsTests(ProgramFixture program, OutsideSystemsFixture outside)
        {
            this.program = program;
            this.outside = outside;
        }

        private static string Unique(string prefix)
        {
            // GUID "N" format is 32 lowercase hex digits without dashes, so "os-bucket-" plus the
            // first 10 gives a name like "os-bucket-3f2a9c0e1b", which is valid as an S3 bucket
            // name.
            return prefix + Guid.NewGuid().ToString("N").Substring(0, 10);
        }

        private static StringContent Body(object body)
        {
            return new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
        }

        private JToken Get(string route)
        {
            return Json(program.Client.GetAsync(route).Result);
        }

        private JToken Post(string route, object body)
        {
            return Json(program.Client.PostAsync(route, Body(body)).Result);
        }

        private string NewBucket()
        {
            string bucket = Unique("os-bucket-");
            // PUT to "<bucket>" with no content creates the bucket on the S3 server directly; the
            // program is not involved.
            Assert.True(outside.S3.PutAsync(bucket, null).Result.IsSuccessStatusCode);
            return bucket;
        }

        /// <summary>
        /// The uploaded text "content of &lt;name&gt;" is never empty, so it passes the empty-file
        /// check. The stored key comes from DestinationFileName, not the form's "f.txt", and the
        /// answer's Data must be the object's URL on 8902.
        /// </summary>
        private void Upload(string bucket, string name)
        {
            var form = new MultipartFormDataContent { { new ByteArrayContent(Encoding.UTF8.GetBytes("content of " + name)), "file", "f.txt" } };
            JToken answer = Json(program.Client.PostAsync("MinIO/UploadFile?BucketName=" + bucket + "&DestinationFileName=" + name, form).Result);
            Assert.True((bool)answer["IsSuccessful"], answer.ToString());
            Assert.Equal("http://localhost:8902/" + bucket + "/" + name, answer["Data"].ToString());
        }

        [Fact]
        public void MinIO_UploadedFilesAreListed_RecursivelyByDefault_AndAsTopLevelPrefixesOtherwise()
        {
            string bucket = NewBucket();
            Upload(bucket, "reports/2024/a.csv");
            Upload(bucket, "top.txt");

            Assert.Contains(bucket, Get("MinIO/ListBuckets")["Data"].ToObject<string[]>());
            // Expected order is lexicographic key order: "reports/2024/a.csv" sorts before
            // "top.txt". Recursive=false collapses the nested key into its first-level prefix
            // "reports/", and FolderName limits the listing to keys under that prefix.
            Assert.Equal(new[] { "reports/2024/a.csv", "top.txt" }, Get("MinIO/ListFiles?BucketName=" + bucket)["Data"].ToObject<string[]>());
            Assert.Equal(new[] { "reports/", "top.txt" }, Get("MinIO/ListFiles?BucketName=" + bucket + "&Recursive=false")["Data"].ToObject<string[]>());
            Assert.Equal(new[] { "reports/2024/a.csv" }, Get("MinIO/ListFiles?BucketName=" + bucket + "&FolderName=reports/")["Data"].ToObject<string[]>());
        }

        [Fact]
        public void MinIO_ListFiles_TellsAMissingBucketFromAnEmptyOne_AndUploadRefusesAnEmptyFile()
        {
            string bucket = NewBucket();
            // A freshly created bucket and a never-created name must give different messages, even
            // though neither yields a file.
            Assert.Equal("This bucket is empty", Get("MinIO/ListFiles?BucketName=" + bucket)["ErrorMessage"].ToString());
            Assert.Equal("Bucket does not exist", Get("MinIO/ListFiles?BucketName=" + Unique("os-none-"))["ErrorMessage"].ToString());

            var form = new MultipartFormDataContent { { new ByteArrayContent(new byte[0]), "file", "empty.txt" } };
            JToken answer = Json(program.Client.PostAsync("MinIO/UploadFile?BucketName=" + bucket + "&DestinationFileName=e.txt", form).Result);
            // The route answers 2xx even for a refused upload; the refusal is reported in
            // IsSuccessful and ErrorMessage.
            Assert.False((bool)answer["IsSuccessful"]);
            Assert.Equal("Source file is empty", answer["ErrorMessage"].ToString());
        }

        [Fact]
        public void MinIO_DeleteFile_AndDeleteFiles_RemoveOnlyTheNamedObjects()
        {
            string bucket = NewBucket();
            Upload(bucket, "one.txt");
            Upload(bucket, "two.txt");
            Upload(bucket, "three.txt");

            // Removes one name through each route, so three.txt, named by neither, is the only key
            // that should remain.
            Assert.True((bool)Post("MinIO/DeleteFile", new DeleteFilePayloadVM { BucketName = bucket, FileName = "one.txt" })["IsSuccessful"]);
            Assert.True((bool)Post("MinIO/DeleteFiles", new DeleteFilePayloadVM { BucketName = bucket, FileNameList = new() { "two.txt" } })["IsSuccessful"]);
            Assert.Equal(new[] { "three.txt" }, Get("MinIO/ListFiles?BucketName=" + bucket)["Data"].ToObject<string[]>());
        }

        [Fact]
        public void MinIO_DeleteFiles_FailsWithoutAFileList_AndOnAMissingBucket()
        {
            JToken noList = Post("MinIO/DeleteFiles", new DeleteFilePayloadVM { BucketName = NewBucket() });
            Assert.False((bool)noList["IsSuccessful"]);
            Assert.Equal("Did not specify file list to delete", noList["ErrorMessage"].ToString());

            JToken missing = Post("MinIO/DeleteFiles", new DeleteFilePayloadVM { BucketName = Unique("os-none-"), FileNameList = new() { "x.txt" } });
            // Only the failure flag is checked for a missing bucket, not its wording.
            Assert.False((bool)missing["IsSuccessful"], missing.ToString());
        }

        private static long UniqueId()
        {
            // Next(1, 999999) times 10 gives multiples of 10 from 10 to 9999980, so ids run from
            // 913000010 to 922999980. Because ids step by 10, id..id+3 (used by Estate) and id+1
            // (Airbyte's absent job) never reach another draw.
            return 913000000 + new Random().Next(1, 999999) * 10L;
        }

        [Fact]
        public void TB_Test_GivesTheRoiLineDirectionsOfArea472Camera28657()
        {
            // Rows read as (roi, area, camera, line, flag). Tracing the assertions: (1,…,1,1)
            // gives roi_1.line_1 "in", (1,…,2,0) gives roi_1.line_2 "out", and (8,…,2,1) gives
            // roi_8.line_2 "in". The leading DELETE clears rows left by an aborted earlier run.
            Sql("DELETE FROM RetailCamControlPanel.Roiview WHERE AreaId = 472 AND CameraId = 28657; INSERT INTO RetailCamControlPanel.Roiview VALUES (1, 472, 28657, 1, 1), (1, 472, 28657, 2, 0), (8, 472, 28657, 2, 1), (9, 472, 28657, 1, 1)");
            try
            {
                JToken roi = Get("TB/test")["Data"]["roi"];
                Assert.Equal("in", roi["roi_1"]["line_1"].ToString());
                Assert.Equal("out", roi["roi_1"]["line_2"].ToString());
                Assert.Equal("in", roi["roi_8"]["line_2"].ToString());
                // roi_2 must be present with a JSON null; an absent key would make roi["roi_2"]
                // null and .Type would throw.
                Assert.Equal(JTokenType.Null, roi["roi_2"].Type);
            }
            finally
            {
                Sql("DELETE FROM RetailCamControlPanel.Roiview WHERE AreaId = 472 AND CameraId = 28657");
            }
        }

        [Fact]
        public void TB_CreateDevice_CreatesADeviceNamedByEachCameraSerial()
        {
            string serial = Unique("OSCAM");
            // The camera row carries a unique serial; the device is then looked up on the remote
            // side by that serial as its name.
            Sql("INSERT INTO RetailCamControlPanel.Ffcameras (BranchId, Serial, CameraName, CameraScalingFactor, LastHeartBeat, IsDisabled, IsWifiDisabled, IsWifiModuleDisabled, IsSsidvisible) VALUES (913, @serial, 'os', 1, 0, 0, 0, 0, 0)", ("@serial", serial));
            try
            {
                Get("TB/CreateDevice");
                JToken device = outside.ThingsBoard("tenant/devices?deviceName=" + serial);
                // ThingsBoard turns a 404 into null, so this fails when no device was created.
                Assert.NotNull(device);
                Assert.Equal("DEVICE", device["id"]["entityType"].ToString());
            }
            finally
            {
                Sql("DELETE FROM RetailCamControlPanel.Ffcameras WHERE Serial = @serial", ("@serial", serial));
            }
        }

        /// <summary>
        /// One company with one site, area and camera in CompanySiteAreaDeviceView (and an ROI line of the camera), named
        /// as the view names them; gives the ids (company, site, area, camera) and the serial.
        /// </summary>
        private (long Company, long Site, long Area, long Camera, string Serial) Estate()
        {
            // Example: id 913000010 gives company 913000010, site …011, area …012 and camera …013.
            // The Roiview row (2, area, camera, 1, 1) is what later appears as roi_2.line_1 "in".
            long id = UniqueId();
            string serial = "OSSER" + id;
            Sql(@"INSERT INTO RetailCamControlPanel.CompanySiteAreaDeviceView (CompanyId, CompanyCode, CompanyName, CompanyNames, BranchId, BranchCode, BranchName, BranchNames, AreaId, AreaName, AreaNames, IsAreaExist, CameraId, CameraName, Serial, CompanySerial)
                  VALUES (@c, 'C', 'Co', CONCAT('Company_', @c), @s, 'S', 'Site', CONCAT('Site_', @s), @a, 'Entrance', CONCAT('Site_', @s, '_Area_', @a), 1, @cam, 'Cam', @serial, 'CS');
                  INSERT INTO RetailCamControlPanel.Roiview VALUES (2, @a, @cam, 1, 1)",
                ("@c", id), ("@s", id + 1), ("@a", id + 2), ("@cam", id + 3), ("@serial", serial));
            return (id, id + 1, id + 2, id + 3, serial);
        }

        /// <summary>
        /// Deletes only the seeded database rows, matched by company id and area id; nothing is
        /// removed on the remote side.
        /// </summary>
        private void Forget((long Company, long Site, long Area, long Camera, string Serial) estate)
        {
            Sql("DELETE FROM RetailCamControlPanel.CompanySiteAreaDeviceView WHERE CompanyId = @c; DELETE FROM RetailCamControlPanel.Roiview WHERE AreaId = @a",
                ("@c", estate.Company), ("@a", estate.Area));
        }

        private string TBId(string kind, string name)
        {
            // "assets" is looked up with assetName and any other kind with deviceName. An unknown
            // name gives null from ThingsBoard, so the indexing then throws.
            return outside.ThingsBoard("tenant/" + kind + "?" + (kind == "assets" ? "assetName=" : "deviceName=") + name)["id"]["id"].ToString();
        }

        [Fact]
        public void TB_BulkImportMinimumDataToTB_CreatesTheCompanySiteAreaDeviceTreeWithAttributesAndRoiInfo()
        {
            var estate = Estate();
            try
            {
                Assert.True((bool)Get("TB/BulkImportMinimumDataToTB?companyId=" + estate.Company)["IsSuccessful"]);

                string company = TBId("assets", "Company_" + estate.Company);
                string site = TBId("assets", "Site_" + estate.Site);
                string area = TBId("assets", "Site_" + estate.Site + "_Area_" + estate.Area);
                string device = TBId("devices", estate.Serial);
                // Single() asserts exactly one outgoing relation at each level: company to site,
                // site to area, and area to device.
                Assert.Equal(site, outside.ThingsBoard("relations?fromId=" + company).Single()["to"]["id"].ToString());
                Assert.Equal(area, outside.ThingsBoard("relations?fromId=" + site).Single()["to"]["id"].ToString());
                JToken areaDevice = outside.ThingsBoard("relations?fromId=" + area).Single();
                Assert.Equal(device, areaDevice["to"]["id"].ToString());
                // The area-to-device relation carries the camera's ROI lines from Roiview in its
                // additionalInfo.
                Assert.Equal("in", areaDevice["additionalInfo"]["roi"]["roi_2"]["line_1"].ToString());

                JToken attributes = outside.ThingsBoard("plugins/telemetry/ASSET/" + area + "/values/attributes/SERVER_SCOPE");
                Assert.Equal(estate.Area, (long)attributes.Single(a => a["key"].ToString() == "AreaId")["value"]);
                JToken siteAttributes = outside.ThingsBoard("plugins/telemetry/ASSET/" + site + "/values/attributes/SERVER_SCOPE");
                // Site OperatingHours must be an object keyed "0" through "6" in that order.
                Assert.Equal(Enumerable.Range(0, 7).Select(d => d.ToString()), ((JObject)siteAttributes.Single(a => a["key"].ToString() == "OperatingHours")["value"]).Properties().Select(p => p.Name));
            }
            finally
            {
                Forget(estate);
            }
        }

        [Fact]
        public void TB_BulkDeleteTBRelations_RemovesOnlyTheRelationsOfTheChosenGranularity()
        {
            var estate = Estate();
            try
            {
                Assert.True((bool)Get("TB/BulkImportMinimumDataToTB?companyId=" + estate.Company)["IsSuccessful"]);
                string company = TBId("assets", "Company_" + estate.Company);
                string area = TBId("assets", "Site_" + estate.Site + "_Area_" + estate.Area);

                // An unknown granularity does nothing, yet reports success.
                Assert.True((bool)Get("TB/BulkDeleteTBRelations?granularity=7&companyId=" + estate.Company)["IsSuccessful"]);
                Assert.Single(outside.ThingsBoard("relations?fromId=" + company));

                // Sites: the company-to-site and site-to-area relations go, the area-to-device one stays.
                Assert.True((bool)Get("TB/BulkDeleteTBRelations?granularity=2&companyId=" + estate.Company)["IsSuccessful"]);
                Assert.Empty(outside.ThingsBoard("relations?fromId=" + company));
                Assert.Empty(outside.ThingsBoard("relations?toId=" + area));
                Assert.Single(outside.ThingsBoard("relations?fromId=" + area));

                // Devices: the area-to-device relation goes too.
                Assert.True((bool)Get("TB/BulkDeleteTBRelations?granularity=4&companyId=" + estate.Company)["IsSuccessful"]);
                Assert.Empty(outside.ThingsBoard("relations?fromId=" + area));
            }
            finally
            {
                Forget(estate);
            }
        }

        [Fact]
        public void Airbyte_GetAirbyteJob_AndGetAirByteConnection_ReadTheConnectorPlatform()
        {
            long job = UniqueId();
            string connection = Unique("os-conn-");
            // Job and connection share @conn, so the job's configId must come back as the
            // connection id; the last column is JSON text that the route exposes as syncCatalog.
            Sql("INSERT INTO airbyte.Jobs VALUES (@id, 'sync', @conn, 1700000000, 1700000500, 'running'); INSERT INTO airbyte.Connections VALUES (@conn, 'OS sync', 'src', 'dst', 'active', 'manual', 'source', 'os_', '{\"streams\":[{\"stream\":{\"name\":\"orders\"}}]}')",
                ("@id", job), ("@conn", connection));
            try
            {
                JToken answer = Json(program.Client.PostAsync("Airbyte/GetAirbyteJob?jobId=" + job, null).Result);
                Assert.Equal("running", answer["job"]["status"].ToString());
                Assert.Equal(connection, answer["job"]["configId"].ToString());

                JToken conn = Json(program.Client.PostAsync("Airbyte/GetAirByteConnection?connectionId=" + connection, null).Result);
                Assert.Equal("OS sync", conn["name"].ToString());
                Assert.Equal("orders", conn["syncCatalog"]["streams"][0]["stream"]["name"].ToString());

                // job + 1 cannot be another test's id, because UniqueId steps by 10. The raw
                // status is read here since Json would return null for the empty 204 body.
                Assert.Equal(HttpStatusCode.NoContent, program.Client.PostAsync("Airbyte/GetAirbyteJob?jobId=" + (job + 1), null).Result.StatusCode);
            }
            finally
            {
                Sql("DELETE FROM airbyte.Jobs WHERE Id = @id; DELETE FROM airbyte.Connections WHERE ConnectionId = @conn", ("@id", job), ("@conn", connection));
            }
        }

        [Fact]
        public void Heroic_GetHeroicArticleList_ListsPublicProtectedAndPrivateArticlesWithTheirProductAndCategories()
        {
            // UniqueId stays below 923000000, so the cast to int always fits.
            int id = (int)(UniqueId() % 2000000000);
            string title = Unique("OS article ");
            // Category ids and article ids reuse the same numbers in separate tables. Articles
            // differ by status and password: publish with no password, publish with a password,
            // and private.
            Sql(@"INSERT INTO wordpress.KbCategories VALUES (@c1, 'LabelNest Setup'), (@c2, 'Troubleshooting');
                  INSERT INTO wordpress.KbArticles VALUES (@a1, CONCAT(@t, ' public'), 'x', 'http://kb/1', 'publish', NULL, CONCAT(@c1, ',', @c2)),
                      (@a2, CONCAT(@t, ' protected'), 'x', 'http://kb/2', 'publish', 'secret', @c2), (@a3, CONCAT(@t, ' private'), 'x', 'http://kb/3', 'private', NULL, @c1)",
                ("@c1", id), ("@c2", id + 1), ("@a1", id), ("@a2", id + 1), ("@a3", id + 2), ("@t", title));
            try
            {
                // Anonymous access must be refused before the authorized client is tried.
                Assert.Equal(HttpStatusCode.Unauthorized, program.Client.GetAsync("Heroic/GetHeroicArticleList").Result.StatusCode);
                JArray list = (JArray)Json(program.Authorized().GetAsync("Heroic/GetHeroicArticleList").Result);
                // Finds the seeded articles by the unique title, among whatever other articles the
                // list contains.
                JToken Article(string kind) => list.Single(a => a["ArticleName"].ToString() == title + " " + kind);

                Assert.Equal("Public", Article("public")["PostType"].ToString());
                Assert.Equal("LN", Article("public")["Product"].ToString());
                Assert.Equal("LabelNest Setup, Troubleshooting", Article("public")["CategoryName"].ToString());
                // Two categories are joined with ", " in id order, giving names "LabelNest Setup,
                // Troubleshooting" and ids "<id>, <id+1>".
                Assert.Equal(id + ", " + (id + 1), Article("public")["CategoryId"].ToString());
                Assert.Equal("Protected", Article("protected")["PostType"].ToString());
                Assert.Equal("Office", Article("protected")["Product"].ToString());
                Assert.Equal("Private", Article("private")["PostType"].ToString());
                Assert.Equal("http://kb/3", Article("private")["ArticleLink"].ToString());
            }
            finally
            {
                // BETWEEN covers all three article ids, id through id + 2.
                Sql("DELETE FROM wordpress.KbCategories WHERE Id IN (@c1, @c2); DELETE FROM wordpress.KbArticles WHERE Id BETWEEN @a1 AND @a3",
                    ("@c1", id), ("@c2", id + 1), ("@a1", id), ("@a3", id + 2));
            }
        }

        private static string HexToken(AccessToken token)
        {
            // Encoding.Unicode gives two bytes per UTF-16 character, and ToHexString writes them
            // as uppercase hex, so '{' becomes "7B00".
            return Convert.ToHexString(Encoding.Unicode.GetBytes(JsonConvert.SerializeObject(token)));
        }

        private JToken CreateExternalTableQuery(object body, string token)
        {
            // A null token leaves the header off, which is how the 401 case is produced.
            var request = new HttpRequestMessage(HttpMethod.Post, "doris/CreateExternalTableQuery") { Content = Body(body) };
            if (token != null)
            {
                request.Headers.Add("AccessToken", token);
            }
            return Json(program.Client.SendAsync(request).Result);
        }

        [Fact]
        public void Doris_CreateExternalTableQuery_TurnsPrestosTableIntoADorisExternalTable()
        {
            string table = Unique("os_ext_");
            Sql("CREATE TABLE RetailCamControlPanel." + table + " (Id BIGINT NOT NULL, Name VARCHAR(40) NULL, IsOn TINYINT(1) NOT NULL, Seen DATETIME NULL)");
            try
            {
                string token = HexToken(new AccessToken { UserID = 1, Role = "admin" });
                // The request names the table with a "dbo" segment, while the table is created
                // without one.
                JToken answer = CreateExternalTableQuery(new { query = new[] { "RetailCamControlPanel.dbo." + table } }, token);
                Assert.True((int)answer["Status"] == 200, answer.ToString());
                // Expected DDL: the name gets prefix rccp_, columns and types are lowercased,
                // TINYINT(1) becomes tinyint and nullability is dropped. Column lines are joined
                // with "\n" and the remaining lines end with Environment.NewLine.
                Assert.Equal("CREATE EXTERNAL TABLE IF NOT EXISTS rccp_" + table + " (\n   id bigint,\n   name varchar(40),\n   ison tinyint,\n   seen datetime\n)" + Environment.NewLine
                    + "engine=odbc" + Environment.NewLine + "PROPERTIES (" + Environment.NewLine + "    \"odbc_catalog_resource\" = \"retailcamcontrolpanel\"," + Environment.NewLine
                    + "    \"database\" = \"retailcamcontrolpanel\"," + Environment.NewLine + "    \"table\" = \"" + table + "\"" + Environment.NewLine + ");" + Environment.NewLine,
                    answer["Data"][0]["Content"].ToString());

                // These error statuses live in the body's Status field; the HTTP status must still
                // be a success, or Json would throw.
                Assert.Equal(401, (int)CreateExternalTableQuery(new { query = new[] { "RetailCamControlPanel.dbo." + table } }, null)["Status"]);
                Assert.Equal(400, (int)CreateExternalTableQuery(new { other = 1 }, token)["Status"]);
                JToken missing = CreateExternalTableQuery(new { query = new[] { "retailcamcontrolpanel.dbo.os_no_such_table" } }, token);
                Assert.Equal(422, (int)missing["Status"]);
                Assert.Contains("does not exist", missing["Message"].ToString());
            }
            finally
            {
                Sql("DROP TABLE IF EXISTS RetailCamControlPanel." + table);
            }
        }

        [Fact]
        public void Doris_InsertDataIntoDoris_PutsEachValueUnderItsColumn_WhateverTheKeyOrderOfItsRow()
        {
            string serial = Unique("OSD");
            var body = new
            {
                TableName = "DeviceHourlyAutoCountData",
                Data = new object[]
                {
                    new { areaid = 1, branchid = 2, companyid = 3, serial, currentlocaltime = "2024-01-01 10:00:00", heartbeatcount = 4 },
                    new { heartbeatcount = 40, serial, currentlocaltime = "2024-01-01 11:00:00", companyid = 30, branchid = 20, areaid = 10 }
                }
            };
            string token = HexToken(new AccessToken { UserID = 1, Role = "admin" });
            // Returns the raw response instead of going through Json, because the 401 and 400
            // cases are asserted on the HTTP status itself.
            HttpResponseMessage Insert(object rows, string accessToken)
            {
                var request = new HttpRequestMessage(HttpMethod.Post, "doris/InsertDataIntoDoris") { Content = Body(rows) };
                if (accessToken != null)
                {
                    request.Headers.Add("AccessToken", accessToken);
                }
                return program.Client.SendAsync(request).Result;
            }
            try
            {
                Assert.Equal(HttpStatusCode.Unauthorized, Insert(body, null).StatusCode);
                Assert.Equal(HttpStatusCode.OK, Insert(body, token).StatusCode);
                // The second row lists its keys in a different order. Grouping by serial and
                // ordering by areaid must give "1,2,3,4|10,20,30,40", which proves values are
                // matched by key and not by position.
                Assert.Equal("1,2,3,4|10,20,30,40", Scalar("SELECT GROUP_CONCAT(CONCAT_WS(',', areaid, branchid, companyid, heartbeatcount) ORDER BY areaid SEPARATOR '|') FROM Doris.DeviceHourlyAutoCountData WHERE serial = @s", ("@s", serial)));

                // Same rows under an unknown table name, so the refusal can only come from the
                // name.
                HttpResponseMessage refused = Insert(new { TableName = "NoSuchTable", Data = body.Data }, token);
                Assert.Equal(HttpStatusCode.BadRequest, refused.StatusCode);
            }
            finally
            {
                Sql("DELETE FROM Doris.DeviceHourlyAutoCountData WHERE serial = @s", ("@s", serial));
            }
        }

        [Fact]
        public void Doris_Index_ServesThePageThatCallsCreateExternalTableQuery()
        {
            HttpResponseMessage page = program.Client.GetAsync("doris/Index").Result;
            Assert.Equal("text/html", page.Content.Headers.ContentType.MediaType);
            // Checks only the media type and that the page mentions the route it calls.
            Assert.Contains("CreateExternalTableQuery", page.Content.ReadAsStringAsync().Result);
        }
    }
}
