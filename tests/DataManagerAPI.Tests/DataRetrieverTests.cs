/*
 * Drives the DataRetriever, DataIntegrity, HealthCheck and GetCompanyDetails endpoints through the
 * program fixture's authorized HttpClient. It first seeds rows in three MySQL databases:
 * RetailCamControlPanel through its context, and druid and central through raw commands. Several
 * jobs answer at once and finish their work later, so the tests poll the database or an output
 * file with Eventually until the expected state appears or the wait runs out. Branch ids, GUIDs
 * and serials are fresh for each test, so tests don't read each other's rows. Each test removes
 * what it added in a finally block with raw DELETE statements.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using DataManagerAPI.Databases.RetailCamControlPanel;
using DataManagerAPI.Helpers;
using DataManagerAPI.ViewModels;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace DataManagerAPI.Tests
{
    /// <summary>
    /// The data retriever jobs over HTTP: PL counts within operating hours, the health check written back to
    /// SiteHealthChecks, thresholds, Pinot pulls, bus counting data, the data-integrity check and the site health check.
    /// </summary>
    [Collection("Program")]
    public class DataRetrieverTests
    {
        /// <summary>
        /// The shared fixture, used only for its Authorized() client.
        /// </summary>
        private readonly ProgramFixture program;
        /// <summary>
        /// Seeded minutes and selectedDateTime values are built from this day, and OperatingHour
        /// stores its weekday as the row's Day.
        /// </summary>
        private static readonly DateTime Day = new DateTime(2031, 3, 4);

        public DataRetrieverTests(ProgramFixture program)
        {
            this.program = program;
        }

        /// <summary>
        /// Reads the body synchronously and fails the test with the status and body when the status
        /// isn't a success; otherwise it parses the body as a JSON array or object.
        /// </summary>
        private static JToken Json(HttpResponseMessage response)
        {
            string body = response.Content.ReadAsStringAsync().Result;
            Assert.True(response.IsSuccessStatusCode, response.StatusCode + " " + body);
            return JToken.Parse(body);
        }

        /// <summary>
        /// Sends the body as UTF-8 JSON. The AccessToken header is added only when a token is
        /// given, which is how GetBusCountingData learns the caller's company.
        /// </summary>
        private HttpResponseMessage Post(string url, object body, string accessToken = null)
        {
            var request = new HttpRequestMessage(HttpMethod.Post, url) { Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json") };
            if (accessToken != null)
            {
                request.Headers.Add("AccessToken", accessToken);
            }
            return program.Authorized().SendAsync(request).Result;
        }

        /// <summary>
        /// Serializes the token to JSON, takes its UTF-16 bytes and writes them as uppercase hex,
        /// the form in which the AccessToken header is given.
        /// </summary>
        private static string HexToken(AccessToken token)
        {
            return Convert.ToHexString(Encoding.Unicode.GetBytes(JsonConvert.SerializeObject(token)));
        }

        /// <summary>
        /// Polls read until done holds: one read, then up to 60 more 250 ms apart, about 15 seconds
        /// in all. It returns the last value even if done never held, so the asserts after it
        /// report the failure.
        /// </summary>
        private static T Eventually<T>(Func<T> read, Func<T, bool> done)
        {
            T value = read();
            for (int i = 0; i < 60 && !done(value); i++)
            {
                Thread.Sleep(250);
                value = read();
            }
            return value;
        }

        /// <summary>
        /// Inserts a UTC branch. With no company given it draws one from 990000 to 999998; passing
        /// a branch's CompanyId puts the new branch in the same company.
        /// </summary>
        private static Ffbranches Branch(long companyId = 0)
        {
            using var db = new RetailCamControlPanelContext();
            var branch = new Ffbranches { CompanyId = companyId == 0 ? 990000 + new Random().Next(9999) : companyId, BranchCode = "DRT" + Guid.NewGuid().ToString("N").Substring(0, 8), BranchName = "DR test", Timezone = "UTC", IsDeleted = false };
            db.Ffbranches.Add(branch);
            db.SaveChanges();
            return branch;
        }

        /// <summary>
        /// One operating-hour row on Day's weekday, from startHour:00 to endHour:endMinute, with
        /// Day as the date part.
        /// </summary>
        private static void OperatingHour(long branchId, int startHour, int endHour, int endMinute = 0)
        {
            using var db = new RetailCamControlPanelContext();
            db.FfbranchOperatingHours.Add(new FfbranchOperatingHours { BranchId = branchId, Day = (int)Day.DayOfWeek, StartTime = Day.AddHours(startHour), EndTime = Day.AddHours(endHour).AddMinutes(endMinute) });
            db.SaveChanges();
        }

        /// <summary>
        /// Runs one or more semicolon-separated statements as a single command on the
        /// RetailCamControlPanel database.
        /// </summary>
        private static void Delete(string sql)
        {
            using var db = new RetailCamControlPanelContext();
            using var connection = new MySqlConnection(DBConnectionString());
            connection.Open();
            new MySqlCommand(sql, connection).ExecuteNonQuery();
        }

        private static string DBConnectionString() => "Server=127.0.0.1;Database=RetailCamControlPanel;Uid=dbuser;Pwd=DataManager-Sample-1";

        /// <summary>
        /// Runs a parameterized command on the druid database, which holds the
        /// pinot-site-counting-data and device-health-check-log tables the endpoints read.
        /// </summary>
        private static void Druid(string sql, params (string, object)[] values)
        {
            using var connection = new MySqlConnection("Server=127.0.0.1;Database=druid;Uid=dbuser;Pwd=DataManager-Sample-1");
            connection.Open();
            var command = new MySqlCommand(sql, connection);
            foreach (var (name, value) in values) command.Parameters.AddWithValue(name, value);
            command.ExecuteNonQuery();
        }

        [Fact]
        public void ProcessBranchOccupancyPLCount_PostCountsOnlyTheMinutesWithinOperatingHours_AndSendsAHeartbeat()
        {
            var branch = Branch();
            OperatingHour(branch.Id, 9, 10); // 09:00 to 09:59; 10:00 is left out
            using (var db = new RetailCamControlPanelContext())
            {
                // A reading at 08:59, before opening; it and the 10:00 one must keep
                // PlcountOccupancy at -1.
                db.FfbranchMinuteOccupancyValues.Add(new FfbranchMinuteOccupancyValues { BranchId = branch.Id, ValueDateTime = Day.AddHours(8).AddMinutes(59), PreCountOccupancy = 3, PlcountOccupancy = -1 });
                // Sixty minutes from 09:00 to 09:59, whose pre-count climbs from 10 (minutes 0 to
                // 5) to 19 (minutes 54 to 59), leaving a drift of 19 at the last minute.
                for (int m = 0; m < 60; m++)
                {
                    db.FfbranchMinuteOccupancyValues.Add(new FfbranchMinuteOccupancyValues { BranchId = branch.Id, ValueDateTime = Day.AddHours(9).AddMinutes(m), PreCountOccupancy = 10 + m / 6, PlcountOccupancy = -1 });
                }
                db.FfbranchMinuteOccupancyValues.Add(new FfbranchMinuteOccupancyValues { BranchId = branch.Id, ValueDateTime = Day.AddHours(10), PreCountOccupancy = 3, PlcountOccupancy = -1 });
                db.SaveChanges();
            }
            try
            {
                var answer = Json(program.Authorized().GetAsync($"DataRetriever/ProcessBranchOccupancyPLCount?branchId={branch.Id}&selectedDateTime={Day:yyyy-MM-dd}").Result);
                Assert.True(answer["IsSuccessful"].Value<bool>(), answer.ToString());

                // Waits until exactly 60 rows carry a post count.
                var rows = Eventually(() => { using var db = new RetailCamControlPanelContext(); return db.FfbranchMinuteOccupancyValues.Where(w => w.BranchId == branch.Id).OrderBy(o => o.ValueDateTime).ToList(); },
                    r => r.Count(w => w.PlcountOccupancy != -1) == 60);
                Assert.Equal(-1, rows.First().PlcountOccupancy);
                Assert.Equal(-1, rows.Last().PlcountOccupancy);
                // With the 08:59 row skipped, inside[k] is 09:00 plus k minutes, so inside[30] is
                // 09:30, with pre-count 10 + 30/6 = 15.
                var inside = rows.Skip(1).Take(60).ToList();
                Assert.All(inside, r => Assert.NotEqual(-1, r.PlcountOccupancy));
                Assert.Equal(0, inside.Last().PlcountOccupancy); // the post count ends the day empty
                Assert.Equal(5, inside[30].PlcountOccupancy); // 15 less 31/60 of the drift of 19 left at the last minute

                // The heartbeat is kept by a separate service on port 8901 and asked for by
                // service name; a non-null LastHeartBeat shows that the job reported in.
                var beat = Json(new HttpClient().GetAsync("http://localhost:8901/api/action/GetHeartBeat?ServiceName=ProcessBranchOccupancyPLCount").Result);
                Assert.NotEqual(JTokenType.Null, beat["LastHeartBeat"].Type);
            }
            finally
            {
                Delete($"DELETE FROM FfbranchMinuteOccupancyValues WHERE BranchId = {branch.Id}; DELETE FROM FfbranchOperatingHours WHERE BranchId = {branch.Id}; DELETE FROM Ffbranches WHERE Id = {branch.Id}");
            }
        }

        [Fact]
        public void ProcessAreaOccupancyPLCount_PostCountsTheAreaWithinItsBranchsOperatingHours_AndAreasOfUnusableBranchesDoNotStopIt()
        {
            var branch = Branch();
            // A second branch whose Timezone is set to tmz below; the run must still process the
            // first branch's area.
            var tmzBranch = Branch();
            using (var db = new RetailCamControlPanelContext())
            {
                db.Ffbranches.Single(b => b.Id == tmzBranch.Id).Timezone = "tmz";
                db.SaveChanges();
            }
            OperatingHour(branch.Id, 9, 9, 30); // 09:00 to 09:30, the end minute taken in
            Ffareas area, tmzArea;
            using (var db = new RetailCamControlPanelContext())
            {
                area = new Ffareas { BranchId = branch.Id, Name = "DR area", AreaType = 2 };
                tmzArea = new Ffareas { BranchId = tmzBranch.Id, Name = "DR tmz area", AreaType = 2 };
                db.Ffareas.AddRange(area, tmzArea);
                db.SaveChanges();
                // Readings at 09:00, 09:15, 09:30 and 09:31. The first three fall within 09:00 to
                // 09:30 with the end minute taken in, and 09:31 falls out.
                foreach (var m in new[] { 0, 15, 30, 31 })
                {
                    db.FfareaMinuteOccupancyValues.Add(new FfareaMinuteOccupancyValues { AreaId = area.Id, ValueDateTime = Day.AddHours(9).AddMinutes(m), PreCountOccupancy = 4, PlcountOccupancy = -1 });
                }
                db.FfareaMinuteOccupancyValues.Add(new FfareaMinuteOccupancyValues { AreaId = tmzArea.Id, ValueDateTime = Day.AddHours(9), PreCountOccupancy = 4, PlcountOccupancy = -1 });
                db.SaveChanges();
            }
            try
            {
                // No branchId is given, so the run covers the areas for the date, the tmz one
                // included.
                var answer = Json(program.Authorized().GetAsync($"DataRetriever/ProcessAreaOccupancyPLCount?selectedDateTime={Day:yyyy-MM-dd}").Result);
                Assert.True(answer["IsSuccessful"].Value<bool>(), answer.ToString());
                var rows = Eventually(() => { using var db = new RetailCamControlPanelContext(); return db.FfareaMinuteOccupancyValues.Where(w => w.AreaId == area.Id).OrderBy(o => o.ValueDateTime).ToList(); },
                    r => r.Count(w => w.PlcountOccupancy != -1) == 3);
                Assert.Equal(new[] { true, true, true, false }, rows.Select(r => r.PlcountOccupancy != -1).ToArray());
            }
            finally
            {
                Delete($"DELETE FROM FfareaMinuteOccupancyValues WHERE AreaId IN ({area.Id},{tmzArea.Id}); DELETE FROM Ffareas WHERE Id IN ({area.Id},{tmzArea.Id}); DELETE FROM FfbranchOperatingHours WHERE BranchId = {branch.Id}; DELETE FROM Ffbranches WHERE Id IN ({branch.Id},{tmzBranch.Id})");
            }
        }

        [Fact]
        public void ProcessBranchStaffOccupancyPLCount_LeavesOutTheMinutesAfterAFullHourClose()
        {
            var branch = Branch();
            // Closes at a full hour, 10:00, so the 10:10 reading falls after closing.
            OperatingHour(branch.Id, 9, 10);
            using (var db = new RetailCamControlPanelContext())
            {
                foreach (var t in new[] { Day.AddHours(9).AddMinutes(30), Day.AddHours(10).AddMinutes(10) })
                {
                    db.FfbranchMinuteStaffOccupancyValues.Add(new FfbranchMinuteStaffOccupancyValues { BranchId = branch.Id, ValueDateTime = t, ValueTimestamp = t, PreCountOccupancy = 2, PlcountOccupancy = -1 });
                }
                db.SaveChanges();
            }
            try
            {
                var answer = Json(program.Authorized().GetAsync($"DataRetriever/ProcessBranchStaffOccupancyPLCount?branchId={branch.Id}&selectedDateTime={Day:yyyy-MM-dd}").Result);
                Assert.True(answer["IsSuccessful"].Value<bool>(), answer.ToString());
                // Waits only for the 09:30 row, then sleeps one more second so that a late write
                // to the 10:10 row would show.
                var rows = Eventually(() => { using var db = new RetailCamControlPanelContext(); return db.FfbranchMinuteStaffOccupancyValues.Where(w => w.BranchId == branch.Id).OrderBy(o => o.ValueDateTime).ToList(); },
                    r => r.First().PlcountOccupancy != -1);
                // The only reading within hours, with pre-count 2, is also the day's last, so its
                // post count is 0.
                Assert.Equal(0, rows[0].PlcountOccupancy);
                Thread.Sleep(1000);
                using (var db = new RetailCamControlPanelContext())
                {
                    Assert.Equal(-1, db.FfbranchMinuteStaffOccupancyValues.Single(w => w.BranchId == branch.Id && w.ValueDateTime == Day.AddHours(10).AddMinutes(10)).PlcountOccupancy);
                }
            }
            finally
            {
                Delete($"DELETE FROM FfbranchMinuteStaffOccupancyValues WHERE BranchId = {branch.Id}; DELETE FROM FfbranchOperatingHours WHERE BranchId = {branch.Id}; DELETE FROM Ffbranches WHERE Id = {branch.Id}");
            }
        }

        [Fact]
        public void ProcessMetricHealthCheckData_WritesTheIssuesToSiteHealthChecks_AndKeepsTheHigherFoldScoreOnARerun()
        {
            var branch = Branch();
            OperatingHour(branch.Id, 9, 10);
            using (var db = new RetailCamControlPanelContext())
            {
                // Branch-level capacity (Type 2) with live thresholds 2 and 5.
                db.VisitorCapacities.Add(new VisitorCapacities { Type = 2, TypeId = branch.Id, LiveThreshold1 = 2, LiveThreshold2 = 5 });
                // Occupancy from 09:00 to 09:04. The peak of 8 at 09:02 matches the fold score 8/5
                // = 1.6, and the last value, 2, is the end-of-day score.
                int[] occupancy = { 1, 4, 8, 3, 2 };
                for (int m = 0; m < occupancy.Length; m++)
                {
                    db.FfbranchMinuteOccupancyValues.Add(new FfbranchMinuteOccupancyValues { BranchId = branch.Id, ValueDateTime = Day.AddHours(9).AddMinutes(m), Occupancy = occupancy[m], PreCountOccupancy = occupancy[m] });
                }
                db.SaveChanges();
            }
            string url = $"DataRetriever/ProcessMetricHealthCheckData?metricCode=SO01L&type=Branch&typeId={branch.Id}&selectedDateTime={Day:yyyy-MM-dd}";
            string typeId = branch.Id.ToString();
            try
            {
                Assert.True(Json(program.Authorized().GetAsync(url).Result)["IsSuccessful"].Value<bool>());
                // Waits for the two issues, AnalyzeType 3 (the fold) and AnalyzeType 4 (the end of
                // day).
                var issues = Eventually(() => { using var db = new RetailCamControlPanelContext(); return db.SiteHealthChecks.Where(w => w.Type == 2 && w.TypeId == typeId).ToList(); }, r => r.Count == 2);
                var fold = issues.Single(i => i.AnalyzeType == 3);
                Assert.Equal(Day.AddHours(9).AddMinutes(2), fold.EventOccuredDateTime);
                Assert.Equal(1.6, fold.Score.Value, 3);
                Assert.Equal("SO01L", fold.MetricCode);
                Assert.Equal(2.0, issues.Single(i => i.AnalyzeType == 4).Score.Value, 3); // the day ends with 2 inside

                using (var db = new RetailCamControlPanelContext())
                {
                    // Raising 09:02 to 10 makes the expected fold 10/5 = 2.0 on the rerun.
                    db.FfbranchMinuteOccupancyValues.Single(w => w.BranchId == branch.Id && w.ValueDateTime == Day.AddHours(9).AddMinutes(2)).Occupancy = 10;
                    db.SaveChanges();
                }
                Assert.True(Json(program.Authorized().GetAsync(url).Result)["IsSuccessful"].Value<bool>());
                // Waits for a score above 1.7, which lies between the old 1.6 and the new 2.0.
                var rerun = Eventually(() => { using var db = new RetailCamControlPanelContext(); return db.SiteHealthChecks.Single(w => w.Type == 2 && w.TypeId == typeId && w.AnalyzeType == 3); }, r => r.Score > 1.7);
                Assert.Equal(2.0, rerun.Score.Value, 3);
                using (var db = new RetailCamControlPanelContext())
                {
                    // There are still two rows, so the rerun updated the existing issues rather
                    // than adding more.
                    Assert.Equal(2, db.SiteHealthChecks.Count(w => w.Type == 2 && w.TypeId == typeId));
                }
            }
            finally
            {
                Delete($"DELETE FROM SiteHealthChecks WHERE Type = 2 AND TypeId = '{typeId}'; DELETE FROM VisitorCapacities WHERE Type = 2 AND TypeId = {branch.Id}; DELETE FROM FfbranchMinuteOccupancyValues WHERE BranchId = {branch.Id}; DELETE FROM FfbranchOperatingHours WHERE BranchId = {branch.Id}; DELETE FROM Ffbranches WHERE Id = {branch.Id}");
            }
        }

        [Fact]
        public void GetThreshold_TakesTheThresholdsOfTheMetricAsked_AndGetMetricThresholdFallsBackFromAreaToBranch()
        {
            var branch = Branch();
            // A fresh server guid scopes the definitions and configurations, and the clean-up
            // deletes by it.
            var serverGuid = Guid.NewGuid();
            Ffareas area;
            using (var db = new RetailCamControlPanelContext())
            {
                area = new Ffareas { BranchId = branch.Id, Name = "DR threshold area", AreaType = 2 };
                db.Ffareas.Add(area);
                // SO01 and SO02 both have branch configurations (70 and 7), so the request must
                // pick SO01's 70, not SO02's 7.
                var so01 = new MetricDefinitions { ServerGuid = serverGuid, CompanyId = branch.CompanyId, MetricCode = "SO01", ThresholdCount = 2, CreatedDateTime = DateTime.UtcNow, UpdatedDatetime = DateTime.UtcNow };
                var so02 = new MetricDefinitions { ServerGuid = serverGuid, CompanyId = branch.CompanyId, MetricCode = "SO02", ThresholdCount = 2, CreatedDateTime = DateTime.UtcNow, UpdatedDatetime = DateTime.UtcNow };
                db.MetricDefinitions.AddRange(so01, so02);
                db.SaveChanges();
                // The configurations go in a second save because they need the definitions'
                // generated Ids.
                db.MetricThresholdConfigurations.AddRange(
                    new MetricThresholdConfigurations { MetricDefinitionId = so01.Id, ServerGuid = serverGuid, Type = 2, TypeId = branch.Id.ToString(), ThresholdValue = 70, CreatedDateTime = DateTime.UtcNow, UpdatedDateTime = DateTime.UtcNow },
                    new MetricThresholdConfigurations { MetricDefinitionId = so02.Id, ServerGuid = serverGuid, Type = 2, TypeId = branch.Id.ToString(), ThresholdValue = 7, CreatedDateTime = DateTime.UtcNow, UpdatedDateTime = DateTime.UtcNow });
                db.SaveChanges();
            }
            try
            {
                // SO01_T2 asks for SO01 at the branch; only one threshold value is configured.
                var thresholds = Json(Post("DataRetriever/GetThreshold", new[] { new { MetricCodeEnum = "SO01_T2", DataLevel = 2, IDs = new[] { branch.Id.ToString() } } }));
                Assert.Equal(50, thresholds[0]["Threshold1"].Value<double>()); // no slot 1: the default
                Assert.Equal(70, thresholds[0]["Threshold2"].Value<double>());
                Assert.Equal(70, thresholds[0]["Data"].Value<double>());

                // Asks at area level (Type 3) for an area with no configuration of its own; the
                // answer comes from its branch (Type 2), with 70.
                var byArea = Json(Post("DataRetriever/GetMetricThreshold", new { ServerGuid = serverGuid, CompanyId = branch.CompanyId, Type = 3, TypeId = area.Id.ToString(), MetricCode = "SO01", ThresholdCount = new List<int>() }));
                var row = Assert.Single(byArea);
                Assert.Equal(2, row["Type"].Value<int>());
                Assert.Equal(70, row["Value"].Value<double>());
            }
            finally
            {
                Delete($"DELETE c FROM MetricThresholdConfigurations c JOIN MetricDefinitions d ON d.Id = c.MetricDefinitionId WHERE d.ServerGuid = '{serverGuid}'; DELETE FROM MetricDefinitions WHERE ServerGuid = '{serverGuid}'; DELETE FROM Ffareas WHERE Id = {area.Id}; DELETE FROM Ffbranches WHERE Id = {branch.Id}");
            }
        }

        [Fact]
        public void GetThreshold_SS01_LeavesOutADeletedDefinition()
        {
            var branch = Branch();
            var serverGuid = Guid.NewGuid();
            using (var db = new RetailCamControlPanelContext())
            {
                // Ties the branch to the server guid of the deleted definition.
                db.AllServerBranches.Add(new AllServerBranches { CompanyId = branch.CompanyId, ServerGuid = serverGuid.ToString(), BranchId = branch.Id });
                var deleted = new MetricDefinitions { ServerGuid = serverGuid, CompanyId = branch.CompanyId, MetricCode = "SS01_T1", ThresholdCount = 1, IsDeleted = true, CreatedDateTime = DateTime.UtcNow, UpdatedDatetime = DateTime.UtcNow };
                db.MetricDefinitions.Add(deleted);
                db.SaveChanges();
                db.MetricThresholdConfigurations.Add(new MetricThresholdConfigurations { MetricDefinitionId = deleted.Id, ServerGuid = serverGuid, Type = 2, TypeId = branch.Id.ToString(), ThresholdValue = 70, CreatedDateTime = DateTime.UtcNow, UpdatedDateTime = DateTime.UtcNow });
                db.SaveChanges();
            }
            try
            {
                var thresholds = Json(Post("DataRetriever/GetThreshold", new[] { new { MetricCodeEnum = "SS01", DataLevel = 2, IDs = new[] { branch.Id.ToString() } } }));
                // The deleted definition's 70 is not used, and 10 comes back.
                Assert.Equal(10, thresholds[0]["Threshold1"].Value<double>());
            }
            finally
            {
                Delete($"DELETE c FROM MetricThresholdConfigurations c JOIN MetricDefinitions d ON d.Id = c.MetricDefinitionId WHERE d.ServerGuid = '{serverGuid}'; DELETE FROM MetricDefinitions WHERE ServerGuid = '{serverGuid}'; DELETE FROM AllServerBranches WHERE ServerGuid = '{serverGuid}'; DELETE FROM Ffbranches WHERE Id = {branch.Id}");
            }
        }

        [Fact]
        public void PullDataFromPinot_GivesTheHourlyValuesOfTheMetricWithTheBranchsThresholds()
        {
            var branch = Branch();
            string id = branch.Id.ToString();
            // FC01 readings for the branch at Type 2: 3 at 09:05, 4 at 09:40 and 5 at 11:00.
            Druid("INSERT INTO `pinot-site-counting-data` (ValueDateTime, Type, TypeId, FC01) VALUES (@a, 2, @id, 3), (@b, 2, @id, 4), (@c, 2, @id, 5)",
                ("@a", Day.AddHours(9).AddMinutes(5)), ("@b", Day.AddHours(9).AddMinutes(40)), ("@c", Day.AddHours(11)), ("@id", id));
            try
            {
                // Hourly buckets from 09:00 to 11:30: 09:00 sums 3 + 4 = 7, 10:00 has no readings
                // and gives 0, and 11:00 gives 5.
                var result = Json(Post("DataRetriever/PullDataFromPinot", new[] { new { MetricCode = "FC01", DataLevel = 2, ObtainLevel = 2, IDs = new[] { id }, DataInterval = "HOURS", DataIntervalValue = 1, StartDate = "given", StartDateTime = Day.AddHours(9), EndDateTime = Day.AddHours(11).AddMinutes(30) } }));
                // Each element of the result is a list of Key/Value entries, and FC01's entry is
                // picked by its Key.
                var metric = result[0].Single(s => s["Key"].ToString() == "FC01");
                Assert.True(metric["Value"].Count() == 3, result.ToString());
                Assert.Equal(new double[] { 7, 0, 5 }, metric["Value"].Select(v => v.Value<double>()).ToArray());
                // No threshold rows are seeded for this branch, and the expected values are 50 and
                // 100.
                Assert.Equal(50, metric["Threshold1"].Value<int>());
                Assert.Equal(100, metric["Threshold2"].Value<int>());
            }
            finally
            {
                Druid("DELETE FROM `pinot-site-counting-data` WHERE TypeId = @id", ("@id", id));
                Delete($"DELETE FROM Ffbranches WHERE Id = {branch.Id}");
            }
        }

        [Fact]
        public void GetBusCountingData_GivesInAndOutPerTimeAndBranchOfTheCallersBranchesOnly()
        {
            var branch = Branch();
            // Shares the first branch's company; otherCompanyBranch draws its own random company.
            var sameCompanyBranch = Branch(branch.CompanyId);
            var otherCompanyBranch = Branch();
            string id = branch.Id.ToString(), second = sameCompanyBranch.Id.ToString(), other = otherCompanyBranch.Id.ToString();
            // One reading each at 09:00: the branch 6 in and 2 out, the same-company branch 4 and
            // 1, the other company's branch 9 and 9.
            Druid("INSERT INTO `pinot-site-counting-data` (ValueDateTime, Type, TypeId, FC01, FC02) VALUES (@a, 2, @id, 6, 2), (@a, 2, @second, 4, 1), (@a, 2, @other, 9, 9)",
                ("@a", Day.AddHours(9)), ("@id", id), ("@second", second), ("@other", other));
            try
            {
                // The token carries the first branch's company; the third id belongs to another
                // company, so only two rows come back.
                string token = HexToken(new AccessToken { UserID = 1, CompanyID = branch.CompanyId, Role = "admin" });
                // FC01 comes back as ValueIn and FC02 as ValueOut, per time and branch code.
                var result = Json(Post("DataRetriever/GetBusCountingData", new { Type = 2, TypeIds = new[] { id, second, other }, TypeCode = new string[0], Metric = new[] { "FC01", "FC02" }, StartDateTime = Day, EndDateTime = Day.AddDays(1), DataInterval = 2, DataIntervalValue = 1 }, token));
                Assert.Equal(2, result.Count());
                var row = result.Single(r => r["BranchCode"].ToString() == branch.BranchCode);
                Assert.Equal(6, row["ValueIn"].Value<int>());
                Assert.Equal(2, row["ValueOut"].Value<int>());
                Assert.Equal(4, result.Single(r => r["BranchCode"].ToString() == sameCompanyBranch.BranchCode)["ValueIn"].Value<int>());
            }
            finally
            {
                Druid("DELETE FROM `pinot-site-counting-data` WHERE TypeId IN (@id, @second, @other)", ("@id", id), ("@second", second), ("@other", other));
                Delete($"DELETE FROM Ffbranches WHERE Id IN ({branch.Id},{sameCompanyBranch.Id},{otherCompanyBranch.Id})");
            }
        }

        [Fact]
        public void OperatingSiteView_CountsTheDevices_NamesTheOnlineButUnsyncedOnes_AndTellsWhetherTheSiteIsOpen()
        {
            var branch = Branch();
            // Three cameras. The synced one gets a recent health log, the unsynced one is flagged
            // compatible with the druid script but has no log, and the off one is flagged
            // incompatible.
            string synced = "DRS" + Guid.NewGuid().ToString("N").Substring(0, 8), unsynced = "DRU" + Guid.NewGuid().ToString("N").Substring(0, 8), off = "DRO" + Guid.NewGuid().ToString("N").Substring(0, 8);
            using (var db = new RetailCamControlPanelContext())
            {
                foreach (var serial in new[] { synced, unsynced, off })
                {
                    db.Ffcameras.Add(new Ffcameras { BranchId = branch.Id, Serial = serial, CameraFirmwareVersion = "5.0.0" });
                }
                db.SaveChanges();
            }
            // The log's upload time is two minutes ago, written as text.
            Druid("INSERT INTO `device-health-check-log` (__time, Serial, UploadedUTCDateTime) VALUES (@t, @s, @u)", ("@t", DateTime.UtcNow), ("@s", synced), ("@u", DateTime.UtcNow.AddMinutes(-2).ToString("yyyy-MM-dd HH:mm:ss")));
            using (var connection = new MySqlConnection("Server=127.0.0.1;Database=central;Uid=dbuser;Pwd=DataManager-Sample-1"))
            {
                connection.Open();
                // Compatibility flags in the central database, under the feature name that the
                // check reads.
                var command = new MySqlCommand("INSERT INTO DeviceModuleFeatures (Serial, FeatureName, IsCompatible) VALUES (@u, 'device-health-check-log-script-in-druid', 1), (@o, 'device-health-check-log-script-in-druid', 0)", connection);
                command.Parameters.AddWithValue("@u", unsynced);
                command.Parameters.AddWithValue("@o", off);
                command.ExecuteNonQuery();
            }
            try
            {
                // Local helpers post the one-branch request and read its TypeId block afresh on
                // each call.
                JToken TypeId() => Json(Post("DataIntegrity/OperatingSiteView", new[] { new { TypeId = new { Type = 2, TypeId = branch.Id } } }))[0]["TypeId"];
                bool IsOutOfOperatingHour() => TypeId()["IsOutOfOperatingHour"].Value<bool>();
                // Open all day today (UTC, the branch's zone), first as a day off, then as a working day.
                var allDay = new FfbranchOperatingHours { BranchId = branch.Id, Day = (int)DateTime.UtcNow.DayOfWeek, StartTime = Day, EndTime = Day.AddMinutes(1439), IsDayOff = true };
                // With no operating hours yet, the site counts as out of hours.
                Assert.True(IsOutOfOperatingHour());
                using (var db = new RetailCamControlPanelContext())
                {
                    // The row is tracked by this context, so clearing IsDayOff and saving again
                    // updates the same row.
                    db.FfbranchOperatingHours.Add(allDay);
                    db.SaveChanges();
                    Assert.True(IsOutOfOperatingHour());
                    allDay.IsDayOff = false;
                    db.SaveChanges();
                }
                var typeId = TypeId();
                Assert.Equal(3, typeId["TotalDevice"].Value<int>());
                Assert.False(typeId["IsOutOfOperatingHour"].Value<bool>());
                Assert.Equal("DR test", typeId["TypeName"].ToString());
                // Only the unsynced camera is named, since the synced one has a log and the off
                // one isn't compatible, yet all three count in TotalDevice.
                Assert.Equal(new[] { unsynced }, typeId["OfflineDevices"].Select(s => s.ToString()).ToArray());
            }
            finally
            {
                Druid("DELETE FROM `device-health-check-log` WHERE Serial = @s", ("@s", synced));
                using (var connection = new MySqlConnection("Server=127.0.0.1;Database=central;Uid=dbuser;Pwd=DataManager-Sample-1"))
                {
                    connection.Open();
                    var command = new MySqlCommand("DELETE FROM DeviceModuleFeatures WHERE Serial IN (@u, @o)", connection);
                    command.Parameters.AddWithValue("@u", unsynced);
                    command.Parameters.AddWithValue("@o", off);
                    command.ExecuteNonQuery();
                }
                Delete($"DELETE FROM Ffcameras WHERE BranchId = {branch.Id}; DELETE FROM FfbranchOperatingHours WHERE BranchId = {branch.Id}; DELETE FROM Ffbranches WHERE Id = {branch.Id}");
            }
        }

        [Fact]
        public void SiteHealthCheck_RunsTheViewScript_WhichWritesTheBranchIssuesOfTheDates()
        {
            var branch = Branch();
            using (var db = new RetailCamControlPanelContext())
            {
                db.FfbranchMinuteOccupancyValues.Add(new FfbranchMinuteOccupancyValues { BranchId = branch.Id, ValueDateTime = Day.AddHours(9), Occupancy = 4, PreCountOccupancy = 4 });
                db.SaveChanges();
            }
            // The view script's result is read from BranchDataOutput.json in the SiteHealthCheck
            // process folder.
            string output = Utility.GetPythonProcessDirectory(EnumItem.PythonProcessDataType.SiteHealthCheck) + "BranchDataOutput.json";
            try
            {
                // Removing an old file first makes the poll below wait for this run's output.
                if (File.Exists(output)) File.Delete(output);
                var answer = Json(Post("HealthCheck/SiteHealthCheck", new { Type = 2, TypeIds = new[] { branch.Id.ToString() }, StartDateTime = Day, EndDateTime = Day, DataInterval = 1 }));
                Assert.True(answer["IsSuccessful"].Value<bool>(), answer.ToString());
                var written = Eventually(() => File.Exists(output) ? JArray.Parse(File.ReadAllText(output)) : null, r => r != null);
                var site = Assert.Single(written);
                Assert.Equal(branch.Id.ToString(), site["TypeId"].ToString());
                // A single reading of 4 on the day gives one issue for the branch, of AnalyzeType
                // 4.
                Assert.Equal(4, site["Result"].Single()["AnalyzeType"].Value<int>());
            }
            finally
            {
                Delete($"DELETE FROM FfbranchMinuteOccupancyValues WHERE BranchId = {branch.Id}; DELETE FROM Ffbranches WHERE Id = {branch.Id}");
            }
        }

        [Fact]
        public void GetCompanyDetails_AnswersOnlyASuperadmin()
        {
            var request = new HttpRequestMessage(HttpMethod.Get, "api/GetCompanyDetails");
            request.Headers.Add("AccessToken", HexToken(new AccessToken { UserID = 1, Role = "admin" }));
            // Json requires a success status, so the 401 is read from the body's Status field, not
            // from the HTTP status.
            Assert.Equal(401, Json(program.Authorized().SendAsync(request).Result)["Status"].Value<int>());
            // A request message can't be sent twice, so a new one is built for the superadmin.
            request = new HttpRequestMessage(HttpMethod.Get, "api/GetCompanyDetails");
            request.Headers.Add("AccessToken", HexToken(new AccessToken { UserID = 1, Role = "superadmin" }));
            Assert.NotEqual(401, Json(program.Authorized().SendAsync(request).Result)["Status"].Value<int>());
        }
    }
}
