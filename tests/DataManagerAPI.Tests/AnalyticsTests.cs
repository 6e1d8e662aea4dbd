/*
 * Runs the analytics endpoints end to end through the running program and checks the numbers they
 * compute. Each test seeds rows for a randomly drawn company: cube rows go into MySQL tables
 * through Cube, and floor plans, sessions and branches go into the control-panel database through
 * its EF context. The test then posts a filter query carrying a hex-encoded access token, reads
 * the JSON Status and data, and deletes its own rows in a finally block. Post, Query and Ok build
 * requests and unwrap answers. The two operating-hour tests call the service object directly
 * instead of going over HTTP.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using DataManagerAPI.Databases.RetailCamControlPanel;
using DataManagerAPI.Service;
using DataManagerAPI.ViewModels;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace DataManagerAPI.Tests
{
    /// <summary>
    /// The analytics jobs over Cube.js (Chart, Dashboard v1, FloorPlan, HeatMap, OccupancyMap, OccupancySession,
    /// TillPrediction) through the running program, on rows inserted into the cubes of the Cube.js stand-in; and the
    /// composite operating hours, which nothing in the program calls, through the service.
    /// </summary>
    [Collection("Program")]
    public class AnalyticsTests
    {
        /// <summary>
        /// Cube and Clean both use this connection string to reach the cubejs database on the local
        /// machine, and each call opens a connection of its own.
        /// </summary>
        private const string CubeDb = "Server=127.0.0.1;Database=cubejs;Uid=dbuser;Pwd=DataManager-Sample-1";
        private readonly ProgramFixture program;
        /// <summary>
        /// xUnit builds a new instance of the class for every test, so each test draws its own
        /// company id from 900000000 up to, but not including, 999999999. Every cube row a test
        /// writes carries this id or an offset of it, which is why cleanup by CompanyId removes
        /// only that test's rows.
        /// </summary>
        private readonly long company = Random.Shared.NextInt64(900000000, 999999999);
        /// <summary>
        /// The related ids are plain offsets rather than generated keys. For example, company
        /// 900000123 gives branch 900000124 and area 900000125; FloorPlan also uses Area + 1 for
        /// its spot area, and GetDataset uses company + 9 for a second company.
        /// </summary>
        private long Branch => company + 1;
        private long Area => company + 2;

        /// <summary>
        /// The fixture comes from the "Program" collection, so every test class in that collection
        /// shares one running program and its Authorized client.
        /// </summary>
        public AnalyticsTests(ProgramFixture program)
        {
            this.program = program;
        }

        /// <summary>
        /// The token is serialised to JSON, encoded as UTF-16 little-endian bytes
        /// (Encoding.Unicode) and written as uppercase hex. Each character therefore becomes four
        /// hex digits; for example "{" becomes "7B00".
        /// </summary>
        private static string Hex(object token)
        {
            return Convert.ToHexString(Encoding.Unicode.GetBytes(JsonConvert.SerializeObject(token)));
        }

        /// <summary>
        /// Defaults to the superadmin role for the test's own company; tests pass "admin" or "user"
        /// to check the role rules.
        /// </summary>
        private string AToken(string role = "superadmin")
        {
            return Hex(new AccessToken { UserID = 1, CompanyID = company, Role = role });
        }

        /// <summary>
        /// Inserts rows into a cube: each row its column values, in the order of the columns given.
        /// </summary>
        private void Cube(string cube, string columns, params object[][] rows)
        {
            // Opens one connection per call and disposes it when the method returns, so rows are
            // committed as each INSERT runs, with no transaction around them.
            using var connection = new MySqlConnection(CubeDb);
            connection.Open();
            // Trims each name, so "AreaId, BranchId" becomes ["AreaId", "BranchId"]; the same list
            // sets both the column list and the number of placeholders.
            var names = columns.Split(',').Select(s => s.Trim()).ToList();
            foreach (object[] row in rows)
            {
                // Only the table and column names are put into the SQL text; every value goes
                // through a numbered parameter @v0, @v1 and so on. A fresh command is built for
                // each row.
                var insert = new MySqlCommand($"INSERT INTO `{cube}` ({string.Join(",", names)}) VALUES ({string.Join(",", names.Select((n, i) => "@v" + i))})", connection);
                // Values bind by position, so the i-th value of a row goes into the i-th name of
                // the columns string, and each row must list its values in that order.
                for (int i = 0; i < row.Length; i++)
                {
                    insert.Parameters.AddWithValue("@v" + i, row[i]);
                }
                insert.ExecuteNonQuery();
            }
        }

        private void Clean(string cube, string column, long id)
        {
            using var connection = new MySqlConnection(CubeDb);
            connection.Open();
            // Deletes every row of the table whose given column equals the id. This is why tests
            // insert under company-derived ids and clean by CompanyId, or by TypeId for session
            // rows.
            var delete = new MySqlCommand($"DELETE FROM `{cube}` WHERE {column} = @id", connection);
            delete.Parameters.AddWithValue("@id", id);
            delete.ExecuteNonQuery();
        }

        private JObject Post(string action, object body, string aToken = null)
        {
            // The action name is appended to "api/v1/". A string body is sent as it is; any other
            // body is serialised to JSON first.
            var request = new HttpRequestMessage(HttpMethod.Post, "api/v1/" + action)
            {
                Content = new StringContent(body is string text ? text : JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json")
            };
            // Sends the caller's token when one is given, otherwise a superadmin token for this
            // test's company.
            request.Headers.Add("AToken", aToken ?? AToken());
            // Blocks on .Result because the tests are synchronous; the Authorized client comes
            // from the shared fixture.
            HttpResponseMessage response = program.Authorized().SendAsync(request).Result;
            string answer = response.Content.ReadAsStringAsync().Result;
            // Only the HTTP status is checked here, with the body in the failure message. Refusals
            // still come back as HTTP success and carry their own code in the JSON Status field.
            Assert.True(response.IsSuccessStatusCode, response.StatusCode + " " + answer);
            // DateParseHandling.None keeps date values as their raw text. Without it, Json.NET
            // would turn them into DateTime, and a (string) cast would then give a reformatted
            // value instead of the "2024-03-04T10:00:00Z" the asserts compare against.
            return JsonConvert.DeserializeObject<JObject>(answer, new JsonSerializerSettings { DateParseHandling = DateParseHandling.None });
        }

        private static object Query(params (string Member, object Value)[] filters)
        {
            // Builds {query:{filters:[{member, values}]}} where values is always a list.
            // Enumerables pass through and scalars are wrapped, so ("timeinterval", "month") gives
            // ["month"] while ("metric", new[] {"pfc01"}) stays ["pfc01"]. Strings are excluded
            // from the pass-through because a string is itself an enumerable of chars.
            return new { query = new { filters = filters.Select(f => new { member = f.Member, values = f.Value is System.Collections.IEnumerable list && !(f.Value is string) ? list : new[] { f.Value } }) } };
        }

        private static JObject Ok(JObject answer)
        {
            // Checks the Status field inside the JSON body, not the HTTP code, and returns the
            // answer so calls can be chained.
            Assert.True((int)answer["Status"] == 200, answer.ToString());
            return answer;
        }

        /// <summary>
        /// Creates a floor plan for the test's branch with two plots: Area as plot type 1 and Area
        /// + 1 as plot type 2. It returns the new floor plan id together with that second area,
        /// which the floor-plan tests use as the spot area.
        /// </summary>
        private (long FloorplanId, long SpotArea) FloorPlan()
        {
            using var db = new RetailCamControlPanelContext();
            // The floor plan JSON holds one spot, p1; LoadHeatmapDataV2 later checks that "spots"
            // comes back in FloorPlanAreas.
            var floorPlan = new SiteFloorplanDetails { CompanyId = company, BranchId = Branch, FloorplanData = "{\"spots\":[{\"id\":\"p1\"}]}", IsDeleted = false };
            db.SiteFloorplanDetails.Add(floorPlan);
            // The first save is needed so that floorPlan.Id is filled in before the plots can
            // refer to it.
            db.SaveChanges();
            db.AreaPlots.AddRange(new AreaPlots { FloorplanId = floorPlan.Id, AreaId = Area, PlotType = 1 }, new AreaPlots { FloorplanId = floorPlan.Id, AreaId = Area + 1, PlotType = 2 });
            db.SaveChanges();
            return (floorPlan.Id, Area + 1);
        }

        private static void DropFloorPlan(long floorplanId)
        {
            using var db = new RetailCamControlPanelContext();
            // Removes the plots before the floor plan they point to, then saves both deletions
            // together.
            db.AreaPlots.RemoveRange(db.AreaPlots.Where(w => w.FloorplanId == floorplanId));
            db.SiteFloorplanDetails.RemoveRange(db.SiteFloorplanDetails.Where(w => w.Id == floorplanId));
            db.SaveChanges();
        }

        /// <summary>
        /// The 2024-04-01 row, worth 99, lies outside the March range and must not appear. The 2023
        /// row shows that each compare year is summed over the same month.
        /// </summary>
        [Fact]
        public void LoadChartData_SumsEachMonthOfTheCompareYears()
        {
            Cube("site_area_month_counting_data", "AreaId, BranchId, CompanyId, Time, PFC01",
                new object[] { Area, Branch, company, new DateTime(2024, 3, 4), 10 }, new object[] { Area, Branch, company, new DateTime(2024, 3, 20), 5 },
                new object[] { Area, Branch, company, new DateTime(2023, 3, 2), 8 }, new object[] { Area, Branch, company, new DateTime(2024, 4, 1), 99 });
            try
            {
                // The "compareyears" filter repeats the March range for each listed year, and the
                // entity filter limits the sums to this company.
                JObject answer = Ok(Post("LoadChartData", Query(("timeinterval", "month"), ("startdatetime", "2024-03-01T00:00:00Z"), ("enddatetime", "2024-03-31T00:00:00Z"),
                    ("compareyears", new[] { "2023", "2024" }), ("metric", new[] { "pfc01" }),
                    ("entities", new[] { new { EntityGranularity = "company", AllEntity = false, EntityIds = new[] { company.ToString() } } }))));
                // Keys each row by the first seven characters of its Time, so "2024-03-..."
                // becomes "2024-03". The metric key is matched case-insensitively, so the lookup
                // works whatever casing the answer uses.
                var months = answer["Data"]["data"].ToDictionary(t => ((string)t["Time"]).Substring(0, 7), t => (double)((JObject)t).GetValue("pfc01", StringComparison.OrdinalIgnoreCase));
                // The expected values trace as follows: 10 + 5 = 15 for March 2024, 8 for March
                // 2023, and no April entry.
                Assert.Equal(new Dictionary<string, double> { ["2023-03"] = 8, ["2024-03"] = 15 }, months);
            }
            finally
            {
                Clean("site_area_month_counting_data", "CompanyId", company);
            }
        }

        /// <summary>
        /// Only week 10 has data, yet week 9 must come back, as 0, and come first. Plain text order
        /// would put "2024 Week 10" before "2024 Week 9", so the weeks have to be ordered by
        /// number.
        /// </summary>
        [Fact]
        public void LoadChartData_OrdersTheWeeksOfAMetricByNumber()
        {
            Cube("site_area_week_counting_data", "AreaId, BranchId, CompanyId, Time, Week, PFC01",
                new object[] { Area, Branch, company, new DateTime(2024, 3, 4), "2024 Week 10", 7 });
            try
            {
                // With the week interval, the start and end filters carry week numbers ("9", "10")
                // rather than dates.
                JObject answer = Ok(Post("LoadChartData", Query(("timeinterval", "week"), ("startdatetime", "9"), ("enddatetime", "10"),
                    ("compareyears", new[] { "2024" }), ("metric", new[] { "pfc01" }),
                    ("entities", new[] { new { EntityGranularity = "company", AllEntity = false, EntityIds = new[] { company.ToString() } } }))));
                var weeks = answer["Data"]["data"].Select(t => ((string)t["Time"], (double)((JObject)t).GetValue("pfc01", StringComparison.OrdinalIgnoreCase))).ToList();
                // Each label is followed by the week's Monday as dd/MM/yyyy: 26/02/2024 for week 9
                // and 04/03/2024 for week 10.
                Assert.Equal(new[] { ("2024 Week 9 - (26/02/2024)", 0.0), ("2024 Week 10 - (04/03/2024)", 7.0) }, weeks);
            }
            finally
            {
                Clean("site_area_week_counting_data", "CompanyId", company);
            }
        }

        /// <summary>
        /// Both ranges are two days long, so their days are lined up as "Day 1" and "Day 2" instead
        /// of by calendar date.
        /// </summary>
        [Fact]
        public void LoadTimeSeriesComparisonData_PutsEachRangeOnTheSameDayLabels()
        {
            Cube("site_area_occupancy_metric_data", "AreaId, BranchId, CompanyId, IsOperating, Time, PSO05",
                new object[] { Area, Branch, company, "1", new DateTime(2024, 3, 4, 10, 0, 0), 5 }, new object[] { Area, Branch, company, "1", new DateTime(2024, 3, 4, 10, 15, 0), 7 },
                new object[] { Area, Branch, company, "1", new DateTime(2024, 3, 5, 10, 0, 0), 3 }, new object[] { Area, Branch, company, "1", new DateTime(2024, 2, 6, 9, 0, 0), 2 });
            try
            {
                // The current range is 4–5 March and the compare range is 5–6 February.
                JObject answer = Ok(Post("LoadTimeSeriesComparisonData", Query(("timeinterval", "day"), ("startdatetime", "2024-03-04T00:00:00Z"), ("enddatetime", "2024-03-05T00:00:00Z"),
                    ("comparestartdatetime", "2024-02-05T00:00:00Z"), ("compareenddatetime", "2024-02-06T00:00:00Z"), ("metric", new[] { "pso05" }),
                    ("entities", new[] { new { EntityGranularity = "area", AllEntity = false, EntityIds = new[] { Area.ToString() } } }))));
                var days = answer["Data"]["data"].Select(t => ((string)t["Time"], (double)t["Value"], (double)t["CompareValue"])).ToList();
                // Day 1 is 4 March, 5 + 7 = 12, against 5 February, which has no row and so gives
                // 0. Day 2 is 5 March, 3, against 6 February, 2.
                Assert.Equal(new[] { ("Day 1", 12.0, 0.0), ("Day 2", 3.0, 2.0) }, days);
            }
            finally
            {
                Clean("site_area_occupancy_metric_data", "CompanyId", company);
            }
        }

        /// <summary>
        /// The rows are spread so that each month index is filled from a different year, and one
        /// row is not operating.
        /// </summary>
        [Fact]
        public void LoadTimeSeriesComparisonData_CountsMonthsFromTheStartOfEachRange()
        {
            Cube("site_area_footfall_counting_metric_day_data", "AreaId, BranchId, CompanyId, IsOperating, Time, PFC01",
                new object[] { Area, Branch, company, "1", new DateTime(2024, 1, 10), 4 }, new object[] { Area, Branch, company, "1", new DateTime(2024, 3, 1), 6 },
                new object[] { Area, Branch, company, "0", new DateTime(2024, 3, 2), 50 }, new object[] { Area, Branch, company, "1", new DateTime(2023, 2, 1), 9 });
            try
            {
                // With onlyoperating set, the 2 March row whose IsOperating is "0" (value 50) has
                // to be left out.
                JObject answer = Ok(Post("LoadTimeSeriesComparisonData", Query(("timeinterval", "month"), ("startdatetime", "2024-01-01T00:00:00Z"), ("enddatetime", "2024-03-31T00:00:00Z"),
                    ("comparestartdatetime", "2023-01-01T00:00:00Z"), ("compareenddatetime", "2023-03-31T00:00:00Z"), ("metric", new[] { "pfc01" }), ("onlyoperating", true),
                    ("entities", new[] { new { EntityGranularity = "branch", AllEntity = false, EntityIds = new[] { Branch.ToString() } } }))));
                var months = answer["Data"]["data"].Select(t => ((string)t["Time"], (double)t["Value"], (double)t["CompareValue"])).ToList();
                // Month 1 is January 2024, 4, against January 2023, 0. Month 2 is February 2024,
                // 0, against February 2023, 9. Month 3 is March 2024, 6 only, since the 50 is
                // excluded.
                Assert.Equal(new[] { ("Month 1", 4.0, 0.0), ("Month 2", 0.0, 9.0), ("Month 3", 6.0, 0.0) }, months);
            }
            finally
            {
                Clean("site_area_footfall_counting_metric_day_data", "CompanyId", company);
            }
        }

        /// <summary>
        /// Two metric rows of one dataset must fold into a single dataset entry. The row for
        /// company + 9 must not show up for this company.
        /// </summary>
        [Fact]
        public void GetDataset_ListsTheCompanysDatasetsWithTheirMetrics()
        {
            Cube("company_dataset", "CompanyId, DatasetCode, DatasetName, MetricCode, MetricName",
                new object[] { company, "site_footfall_counting_dataset", "Footfall", "PFC02_11", "Out" }, new object[] { company, "site_footfall_counting_dataset", "Footfall", "PFC01_11", "In" },
                new object[] { company + 9, "other_dataset", "Other", "X", "X" });
            try
            {
                var request = new HttpRequestMessage(HttpMethod.Get, "api/v1/GetDataset");
                request.Headers.Add("AToken", AToken());
                // Uses GET without a body, so it builds its request by hand instead of going
                // through Post.
                JObject answer = Ok(JObject.Parse(program.Authorized().SendAsync(request).Result.Content.ReadAsStringAsync().Result));
                JToken dataset = answer["Data"].Single();
                Assert.Equal("site_footfall_counting_dataset", (string)dataset["DatasetCode"]);
                // The metrics were inserted as PFC02_11 then PFC01_11 but are expected back as
                // PFC01_11 then PFC02_11.
                Assert.Equal(new[] { "PFC01_11", "PFC02_11" }, dataset["Metric"].Select(m => (string)m["MetricCode"]));
            }
            finally
            {
                // Both companies' rows are cleaned, because company + 9 was inserted by this test
                // as well.
                Clean("company_dataset", "CompanyId", company);
                Clean("company_dataset", "CompanyId", company + 9);
            }
        }

        /// <summary>
        /// Seeds one area of one branch with the same values in every row except three. The 2 March
        /// row (4) lies just before the 4–5 March range, the 2023 row (7) is a year earlier, and
        /// the row worth 100 is marked not operating.
        /// </summary>
        private void Dataset()
        {
            Cube("site_footfall_counting_dataset", "AreaId, AreaName, BranchId, BranchName, CompanyId, PFC01_11, IsOperating, Time",
                new object[] { Area, "Door", Branch, "North", company, 10, 1, new DateTime(2024, 3, 4, 10, 0, 0) }, new object[] { Area, "Door", Branch, "North", company, 6, 1, new DateTime(2024, 3, 5, 10, 0, 0) },
                new object[] { Area, "Door", Branch, "North", company, 4, 1, new DateTime(2024, 3, 2, 10, 0, 0) }, new object[] { Area, "Door", Branch, "North", company, 7, 1, new DateTime(2023, 3, 4, 10, 0, 0) },
                new object[] { Area, "Door", Branch, "North", company, 100, 0, new DateTime(2024, 3, 4, 11, 0, 0) });
        }

        [Fact]
        public void LoadDatasetData_GivesTheCurrentAndEachComparisonPeriod()
        {
            Dataset();
            try
            {
                // Granularity code "3" selects the area by id, time resolution "2" gives day
                // buckets, and comparison periods "1" and "2" ask for the preceding period and the
                // preceding year.
                JObject answer = Ok(Post("LoadDatasetData", Query(("CompanyId", company.ToString()), ("DatasetCode", "site_footfall_counting_dataset"), ("Metric", new[] { "PFC01_11" }),
                    ("Granularity", new[] { new { Code = "3", GranularityIds = new[] { Area.ToString() } } }), ("TimeResolution", new[] { "2" }), ("ComparisonPeriod", new[] { "1", "2" }),
                    ("StartDateTime", "2024-03-04T00:00:00Z"), ("EndDateTime", "2024-03-05T23:59:59Z"))));
                // Keys each pivot row by the first two words of its Series; for example, "Current
                // Period ..." becomes "Current Period".
                var pivot = answer["Data"]["dataForPivotTable"].ToDictionary(t => ((string)t["Series"]).Split(' ')[0] + " " + ((string)t["Series"]).Split(' ')[1], t => (int)t["PFC01_11"]);
                // Current Period is 10 + 6 = 16, with the non-operating 100 excluded. Preceding
                // Period is the two days just before, 2–3 March, which gives 4. Preceding Year is
                // 4–5 March 2023, which gives 7.
                Assert.Equal(new Dictionary<string, int> { ["Current Period"] = 16, ["Preceding Period"] = 4, ["Preceding Year"] = 7 }, pivot);
                var currentDays = answer["Data"]["dataForTimeSeriesGraph"].Where(t => ((string)t["Series"]).StartsWith("Current")).Select(t => ((string)t["Time"], (int)t["PFC01_11"]));
                // Days come back as dd/MM/yyyy labels in date order, one per day of the current
                // range.
                Assert.Equal(new[] { ("04/03/2024", 10), ("05/03/2024", 6) }, currentDays);
            }
            finally
            {
                Clean("site_footfall_counting_dataset", "CompanyId", company);
            }
        }

        [Fact]
        public void LoadPivotDatasetData_GivesOneRowPerSiteAndDay()
        {
            Dataset();
            try
            {
                // Granularity code "2" groups the rows by branch, shown as Site with the branch
                // name "North", per day across all of March.
                JObject answer = Ok(Post("LoadPivotDatasetData", Query(("CompanyId", company.ToString()), ("DatasetCode", "site_footfall_counting_dataset"), ("Metric", new[] { "PFC01_11" }),
                    ("GranularityCode", new[] { "2" }), ("TimeResolution", new[] { "2" }), ("StartDateTime", "2024-03-01T00:00:00Z"), ("EndDateTime", "2024-03-31T00:00:00Z"))));
                var rows = answer["Data"]["query"].Select(t => ((string)t["Site"], (string)t["Day"], (int)t["PFC01_11"]));
                // Each day with data gives one row in date order. The 100 on 4 March is not added
                // to the 10, since that row is not operating.
                Assert.Equal(new[] { ("North", "02/03/2024", 4), ("North", "04/03/2024", 10), ("North", "05/03/2024", 6) }, rows);
            }
            finally
            {
                Clean("site_footfall_counting_dataset", "CompanyId", company);
            }
        }

        [Fact]
        public void LoadFloorPlanData_GivesTheRangeSummaryAndEachQuarterHour()
        {
            // The occupancy rows sit on the type 1 plot (Area) and the footfall row on the type 2
            // spot area, matching the plots FloorPlan created.
            var (floorplanId, spotArea) = FloorPlan();
            Cube("floor_occupancy_15minute", "FloorplanId, PlotType, CompanyId, AreaId, AreaName, PolygonId, PSO05, PSO05_T2, Duration, Occupiedduration, AboveCapacityDuration, Time",
                new object[] { floorplanId, 1, company, Area, "Desk", "p1", 4, 8, 900, 900, 0, new DateTime(2024, 3, 4, 10, 0, 0) },
                new object[] { floorplanId, 1, company, Area, "Desk", "p1", 6, 8, 900, 450, 0, new DateTime(2024, 3, 4, 10, 15, 0) });
            Cube("floor_footfallcounting_15minute", "FloorplanId, PlotType, CompanyId, AreaId, AreaName, PolygonId, PFC01, PFC02, Time",
                new object[] { floorplanId, 2, company, spotArea, "Spot", "p2", 3, 5, new DateTime(2024, 3, 4, 10, 0, 0) });
            try
            {
                JObject data = (JObject)Ok(Post("LoadFloorPlanData", Query(("floorplanid", floorplanId), ("startdatetime", "2024-03-04T10:00:00"), ("enddatetime", "2024-03-04T10:30:00"), ("islive", false))))["Data"];
                JToken[] maps = data["AreaPolygonMaps"].ToArray();
                // The first map, dated at the Unix epoch, is the summary over the whole range; one
                // map per quarter hour follows.
                Assert.Equal(new[] { "1970-01-01T00:00:00Z", "2024-03-04T10:00:00Z", "2024-03-04T10:15:00Z" }, maps.Select(m => (string)m["DateTime"]));
                // The summary's 5 is the mean of the two quarter-hour counts, 4 and 6.
                Assert.Equal(5.0, (double)maps[0]["SumSpaceCount"]);
                // The 75 matches the occupied time over the total time: (900 + 450) / (900 + 900)
                // × 100 = 75.
                Assert.Equal(75.0, (double)maps[0]["OccupancyData"].Single()["Occupancy"]);
                Assert.Equal(new[] { 4.0, 6.0 }, maps.Skip(1).Select(m => (double)m["SumSpaceCount"]));
                // The spot's crowd count of 3 equals the PFC01 of its single footfall row.
                Assert.Equal(3, (int)data["AreaSpotMaps"][0]["SumCrowdGatheringCount"]);
            }
            finally
            {
                // Drops the floor plan first, then the cube rows of both tables for this company.
                DropFloorPlan(floorplanId);
                Clean("floor_occupancy_15minute", "CompanyId", company);
                Clean("floor_footfallcounting_15minute", "CompanyId", company);
            }
        }

        /// <summary>
        /// Seeds a floor plan with heat points at (1,2) worth 3 and 4 on 4 March. Point (5,5) gets
        /// 1 on 4 March and 9 on 5 March, so a 4 March window must leave the 9 out.
        /// </summary>
        private long HeatMap()
        {
            var (floorplanId, _) = FloorPlan();
            Cube("floor_heatmap_15minute", "FloorplanId, CompanyId, BranchId, DeviceSerial, X, Y, Count, Time",
                new object[] { floorplanId, company, Branch, "S1", 1, 2, 3, new DateTime(2024, 3, 4, 10, 0, 0) }, new object[] { floorplanId, company, Branch, "S1", 1, 2, 4, new DateTime(2024, 3, 4, 10, 15, 0) },
                new object[] { floorplanId, company, Branch, "S1", 5, 5, 1, new DateTime(2024, 3, 4, 10, 15, 0) }, new object[] { floorplanId, company, Branch, "S1", 5, 5, 9, new DateTime(2024, 3, 5, 10, 0, 0) });
            return floorplanId;
        }

        [Fact]
        public void FloorPlanHeatMapAggregation_SumsEachFloorPlansPointsOverTheDay()
        {
            long floorplanId = HeatMap();
            try
            {
                // Only a date-time is sent, and the answer covers every floor plan for that day,
                // so the test picks out its own plan by id.
                JObject answer = Ok(Post("FloorPlanHeatMapAggregation", new { dateTime = "2024-03-04T08:00:00Z" }));
                JToken heatMap = answer["Data"]["FloorPlanHeatMaps"].Single(t => (long)t["FloorplanId"] == floorplanId);
                // (1,2) sums 3 + 4 = 7 and (5,5) keeps only its 4 March value, 1. The points are
                // sorted by X so the comparison does not depend on answer order.
                Assert.Equal(new[] { (1, 2, 7.0), (5, 5, 1.0) }, heatMap["HeatPoints"].Select(p => ((int)p["X"], (int)p["Y"], (double)p["Value"])).OrderBy(p => p.Item1));
                // The maximum is the largest summed point, 7, not the 9 from the next day.
                Assert.Equal(7.0, (double)heatMap["MaxValue"]);
            }
            finally
            {
                DropFloorPlan(floorplanId);
                Clean("floor_heatmap_15minute", "CompanyId", company);
            }
        }

        [Fact]
        public void FloorPlanHeatMapAggregation_RefusesAnyoneButASuperadmin()
        {
            // Calls Post without Ok: the refusal arrives as HTTP success with 401 in the body's
            // Status.
            JObject answer = Post("FloorPlanHeatMapAggregation", new { dateTime = "2024-03-04T08:00:00Z" }, AToken("admin"));
            Assert.Equal(401, (int)answer["Status"]);
        }

        [Fact]
        public void LoadHeatmapDataV2_SumsThePointsOfTheFloorPlanOverTheRange()
        {
            long floorplanId = HeatMap();
            try
            {
                // The window 10:00–11:00 on 4 March takes both quarter hours, so the sums match
                // the daily aggregation above.
                JToken data = Ok(Post("LoadHeatmapDataV2", Query(("floorplanid", floorplanId), ("startdatetime", "2024-03-04T10:00:00Z"), ("enddatetime", "2024-03-04T11:00:00Z"))))["Data"];
                Assert.Equal(new[] { (1, 2, 7.0), (5, 5, 1.0) }, data["HeatPoints"].Select(p => ((int)p["X"], (int)p["Y"], (double)p["Value"])).OrderBy(p => p.Item1));
                Assert.Contains("spots", (string)data["FloorPlanAreas"]);
            }
            finally
            {
                DropFloorPlan(floorplanId);
                Clean("floor_heatmap_15minute", "CompanyId", company);
            }
        }

        /// <summary>
        /// The date and the two times of day are sent as separate fields and combined into one
        /// window.
        /// </summary>
        [Fact]
        public void LoadHeatmapData_TakesTheTimesOfDayOfTheSelectedDate()
        {
            long floorplanId = HeatMap();
            try
            {
                // With startTime 10:00 and endTime 10:15, the test expects only the 10:00 row. The
                // 10:15 rows, (1,2) worth 4 and (5,5) worth 1, fall outside the window.
                JToken data = Ok(Post("LoadHeatmapData", new { floorPlanId = floorplanId, selectedDate = "2024-03-04", startTime = "10:00", endTime = "10:15" }))["Data"];
                Assert.Equal((1, 2, 3.0), data["HeatPoints"].Select(p => ((int)p["X"], (int)p["Y"], (double)p["Value"])).Single());
            }
            finally
            {
                DropFloorPlan(floorplanId);
                Clean("floor_heatmap_15minute", "CompanyId", company);
            }
        }

        /// <summary>
        /// Two quarter-hour rows on the spot area carry PFC01 3 and 1 and PFC02 5 and 7.
        /// </summary>
        [Fact]
        public void LoadFootfallCountingData_CountsTheSpotAreasOfTheFloorPlan()
        {
            var (floorplanId, spotArea) = FloorPlan();
            Cube("floor_footfallcounting_15minute", "FloorplanId, PlotType, CompanyId, AreaId, AreaName, PolygonId, PFC01, PFC02, Time",
                new object[] { floorplanId, 2, company, spotArea, "Spot", "p2", 3, 5, new DateTime(2024, 3, 4, 10, 0, 0) },
                new object[] { floorplanId, 2, company, spotArea, "Spot", "p2", 1, 7, new DateTime(2024, 3, 4, 10, 15, 0) });
            try
            {
                JToken data = Ok(Post("LoadFootfallCountingData", Query(("floorplanid", floorplanId), ("startdatetime", "2024-03-04T10:00:00"), ("enddatetime", "2024-03-04T10:30:00"))))["Data"];
                Assert.Equal(6, (int)data["TotalFootfallCount"]);
                // The first spot map is skipped, and the per-quarter-hour maps after it carry each
                // row's PFC02, 5 then 7.
                Assert.Equal(new[] { 5.0, 7.0 }, data["AreaSpotMaps"].Skip(1).Select(m => (double)m["SumPFC02"]));
            }
            finally
            {
                DropFloorPlan(floorplanId);
                Clean("floor_footfallcounting_15minute", "CompanyId", company);
            }
        }

        /// <summary>
        /// Two quarter-hour rows on one polygon differ in PSO05 (4 and 6) and SSU03 (100 and 50).
        /// </summary>
        [Fact]
        public void LoadOccupancyMapData_GivesTheRangeSummaryAndEachQuarterHour()
        {
            var (floorplanId, _) = FloorPlan();
            Cube("site_area_occupancy_15minute", "FloorplanId, CompanyId, AreaId, AreaName, FloorLevelAreaGroupId, SpaceTypeAreaGroupId, PolygonId, PolygonName, PSO05, PSO05_T2, PSO05_T3, SSO02, SSU06, SSU03, Duration, Occupiedduration, AboveCapacityDuration, Time",
                new object[] { floorplanId, company, Area, "Desk", 1, 2, "p1", "P1", 4, 8, 9, 50, 0, 100, 900, 900, 0, new DateTime(2024, 3, 4, 10, 0, 0) },
                new object[] { floorplanId, company, Area, "Desk", 1, 2, "p1", "P1", 6, 8, 9, 75, 0, 50, 900, 450, 0, new DateTime(2024, 3, 4, 10, 15, 0) });
            try
            {
                JToken[] maps = Ok(Post("LoadOccupancyMapData", Query(("floorplanid", floorplanId), ("startdatetime", "2024-03-04T10:00:00"), ("enddatetime", "2024-03-04T10:30:00"), ("islive", false))))["Data"]["OccupancyMap"].ToArray();
                // The summary's 5 is the mean of 4 and 6.
                Assert.Equal(5.0, (double)maps[0]["SumPSO05"]);
                // The summary's SSU03 of 75 is the mean of 100 and 50.
                Assert.Equal(75.0, (double)maps[0]["OccupancyData"].Single()["SSU03"]);
                // After the summary, each quarter hour keeps its own PSO05 and is dated in UTC.
                Assert.Equal(new[] { ("2024-03-04T10:00:00Z", 4.0), ("2024-03-04T10:15:00Z", 6.0) }, maps.Skip(1).Select(m => ((string)m["DateTime"], (double)m["SumPSO05"])));
            }
            finally
            {
                DropFloorPlan(floorplanId);
                Clean("site_area_occupancy_15minute", "CompanyId", company);
            }
        }

        /// <summary>
        /// Start and end are both midnight of 4 March, and the tests expect the whole of that day
        /// back, so the query stands for a single day of the area given as typeid.
        /// </summary>
        private object SessionQuery()
        {
            return Query(("typeid", Area), ("startdatetime", "2024-03-04T00:00:00Z"), ("enddatetime", "2024-03-04T00:00:00Z"));
        }

        [Fact]
        public void LoadRawOccupancySessionData_GivesTheAreasOccupancyPerMinuteOfTheDay()
        {
            // The rows use Type 3 with the area id as TypeId; the row on 5 March lies outside the
            // queried day.
            Cube("area_usage_sessions", "Type, TypeId, PSO05, Time", new object[] { 3, Area, 2, new DateTime(2024, 3, 4, 10, 1, 0) },
                new object[] { 3, Area, 4, new DateTime(2024, 3, 4, 10, 2, 0) }, new object[] { 3, Area, 9, new DateTime(2024, 3, 5, 10, 2, 0) });
            try
            {
                JToken data = Ok(Post("LoadRawOccupancySessionData", SessionQuery()))["Data"];
                // One entry per minute comes back with "yyyy-MM-dd HH:mm" times, and the 5 March
                // value of 9 is left out.
                Assert.Equal(new[] { ("2024-03-04 10:01", 2.0), ("2024-03-04 10:02", 4.0) }, data.Select(t => ((string)t["time"], (double)t["pso05"])));
            }
            finally
            {
                Clean("area_usage_sessions", "TypeId", Area);
            }
        }

        [Fact]
        public void LoadOccupancySessionData_GivesTheStoredSessionsAndBookingsWithTheOccupancy()
        {
            // Seeds one occupancy minute in the cube and one stored session in the control-panel
            // database for the same area.
            Cube("area_usage_sessions", "Type, TypeId, PSO05, Time", new object[] { 3, Area, 2, new DateTime(2024, 3, 4, 10, 1, 0) });
            using (var db = new RetailCamControlPanelContext())
            {
                db.AreaUsageSessions.Add(new AreaUsageSessions { AreaId = Area, SessionStartDateTime = new DateTime(2024, 3, 4, 10, 1, 0), SessionEndDateTime = new DateTime(2024, 3, 4, 10, 30, 0), SessionDuration = 29 });
                db.SaveChanges();
            }
            try
            {
                // The answer joins the stored sessions with the occupancy minutes of the day.
                JToken data = Ok(Post("LoadOccupancySessionData", SessionQuery()))["Data"];
                Assert.Equal(("2024-03-04 10:01", "2024-03-04 10:30", 29), data["sessions"].Select(t => ((string)t["start"], (string)t["end"], (int)t["duration"])).Single());
                Assert.Equal(2.0, (double)data["occupancyData"].Single()["pso05"]);
            }
            finally
            {
                // Cleans both stores: the cube rows by TypeId and the stored sessions by AreaId.
                Clean("area_usage_sessions", "TypeId", Area);
                using var db = new RetailCamControlPanelContext();
                db.AreaUsageSessions.RemoveRange(db.AreaUsageSessions.Where(w => w.AreaId == Area));
                db.SaveChanges();
            }
        }

        [Fact]
        public void SaveOccupancySessionData_IsRefusedByTheBulkLibrarysLicence()
        {
            // Expects status 500 with the licence message, and no session stored for the area
            // afterwards.
            JObject answer = Post("SaveOccupancySessionData", new { areaid = Area, sessions = new[] { new { start = "2024-03-04 10:01", end = "2024-03-04 10:30", duration = 29 } } });
            Assert.Equal(500, (int)answer["Status"]);
            Assert.Contains("licence is not valid", (string)answer["Message"]);
            using var db = new RetailCamControlPanelContext();
            Assert.False(db.AreaUsageSessions.Any(w => w.AreaId == Area));
        }

        [Fact]
        public void SaveOccupancySessionSummaryData_IsRefusedByTheBulkLibrarysLicence()
        {
            // Expects the same 500 licence refusal for the summary save; no cleanup is needed
            // since nothing is written.
            JObject answer = Post("SaveOccupancySessionSummaryData", new { areaid = Area, meetings = new[] { new { session_id = 1, start = "2024-03-04 10:01", end = "2024-03-04 10:30", duration = 29, status = "ok", average_occupancy = 2 } } });
            Assert.Equal(500, (int)answer["Status"]);
            Assert.Contains("licence is not valid", (string)answer["Message"]);
        }

        [Fact]
        public void LoadRawVisitorCountData_SumsTheVisitorsOfEachMinute()
        {
            // Two areas of the company share the 10:01 minute, and the 12:00 row lies outside the
            // 10:00–11:00 window.
            Cube("till_prediction", "CompanyId, BranchId, AreaId, Time, PFC01", new object[] { company, Branch, Area, new DateTime(2024, 3, 4, 10, 1, 0), 3 },
                new object[] { company, Branch, Area + 1, new DateTime(2024, 3, 4, 10, 1, 0), 2 }, new object[] { company, Branch, Area, new DateTime(2024, 3, 4, 10, 2, 0), 1 },
                new object[] { company, Branch, Area, new DateTime(2024, 3, 4, 12, 0, 0), 8 });
            try
            {
                JToken data = Ok(Post("LoadRawVisitorCountData", Query(("type", "company"), ("typeid", company), ("startdatetime", "2024-03-04T10:00:00Z"), ("enddatetime", "2024-03-04T11:00:00Z"))))["Data"];
                Assert.Equal(company, (long)data["CompanyId"]);
                // At company level the areas are summed per minute: 10:01 is 3 + 2 = 5 and 10:02
                // is 1.
                Assert.Equal(new[] { ("2024-03-04 10:01", 5.0), ("2024-03-04 10:02", 1.0) }, data["Data"].Select(t => ((string)t["Time"], (double)t["PFC01"])));
            }
            finally
            {
                Clean("till_prediction", "CompanyId", company);
            }
        }

        [Fact]
        public void LoadRawVisitorCountData_OfACompanyWithNoRange_EndsAtTheUtcNow()
        {
            // These are declared outside the using block so the finally block can remove them by
            // their generated ids.
            Ffbranches branch;
            Ffareas area;
            using (var db = new RetailCamControlPanelContext())
            {
                branch = new Ffbranches { CompanyId = company, BranchName = "Tokyo", BranchCode = "T" + company, Timezone = "Asia/Tokyo" };
                db.Ffbranches.Add(branch);
                db.SaveChanges();
                area = new Ffareas { BranchId = branch.Id, Name = "Till", AreaCode = "T" + company };
                db.Ffareas.Add(area);
                db.SaveChanges();
            }
            try
            {
                // The company's id is also the id of an area in Tokyo, which has no say in the company's window.
                JToken data = Ok(Post("LoadRawVisitorCountData", Query(("type", "company"), ("typeid", area.Id))))["Data"];
                // With no range in the query, the answer's EndDateTime is read back in "yyyy-MM-dd
                // HH:mm" form.
                DateTime end = DateTime.ParseExact((string)data["EndDateTime"], "yyyy-MM-dd HH:mm", null);
                // The window runs from two minutes before to one minute after the UTC now,
                // allowing for the minute truncation of the format and the request's time.
                Assert.InRange(end, DateTime.UtcNow.AddMinutes(-2), DateTime.UtcNow.AddMinutes(1));
            }
            finally
            {
                using var db = new RetailCamControlPanelContext();
                // Removes the area before the branch it belongs to.
                db.Ffareas.Remove(db.Ffareas.Single(w => w.Id == area.Id));
                db.Ffbranches.Remove(db.Ffbranches.Single(w => w.Id == branch.Id));
                db.SaveChanges();
            }
        }

        [Fact]
        public void SavePredictiveAnalyzationData_IsRefusedByTheBulkLibrarysLicence()
        {
            // The hourly prediction payload has to be refused with the same 500 licence message.
            JObject answer = Post("SavePredictiveAnalyzationData", new { companyid = company, branchid = Branch, areaid = Area, cameraSerial = "S1", timeGranularity = "hour", metricCode = "PFC01",
                processdata = new[] { new { time = "2024-03-05 10:00", value = 3 } } });
            Assert.Equal(500, (int)answer["Status"]);
            Assert.Contains("licence is not valid", (string)answer["Message"]);
        }

        [Fact]
        public void SaveQueuePredictionData_IsRefusedByTheBulkLibrarysLicence()
        {
            // The queue prediction payload has to be refused with the same 500 licence message.
            JObject answer = Post("SaveQueuePredictionData", new { companyid = company, branchid = Branch, areaid = Area, queuedata = new[] { new { time = "2024-03-05 10:00", arrival_rate = 1 } } });
            Assert.Equal(500, (int)answer["Status"]);
            Assert.Contains("licence is not valid", (string)answer["Message"]);
        }

        /// <summary>
        /// Saves through the caller's context: a UTC branch with day 1 open from 9:00 to 18:00. The
        /// first save is needed to fill in branch.Id for the hour row.
        /// </summary>
        private long OperatingHourBranch(RetailCamControlPanelContext db)
        {
            var branch = new Ffbranches { CompanyId = company, BranchName = "Hours", BranchCode = "H" + company, Timezone = "UTC" };
            db.Ffbranches.Add(branch);
            db.SaveChanges();
            db.FfbranchOperatingHours.Add(new FfbranchOperatingHours { BranchId = branch.Id, Day = 1, StartTime = new DateTime(2024, 1, 1, 9, 0, 0), EndTime = new DateTime(2024, 1, 1, 18, 0, 0) });
            db.SaveChanges();
            return branch.Id;
        }

        /// <summary>
        /// Uses a fresh context, and removes the branch's regular, archived and special hours
        /// before the branch itself.
        /// </summary>
        private static void DropOperatingHourBranch(long branchId)
        {
            using var db = new RetailCamControlPanelContext();
            db.FfbranchOperatingHours.RemoveRange(db.FfbranchOperatingHours.Where(w => w.BranchId == branchId));
            db.FfbranchOperatingHourArchives.RemoveRange(db.FfbranchOperatingHourArchives.Where(w => w.BranchId == branchId));
            db.FfbranchSpecialOperatingHours.RemoveRange(db.FfbranchSpecialOperatingHours.Where(w => w.BranchId == branchId));
            db.Ffbranches.RemoveRange(db.Ffbranches.Where(w => w.Id == branchId));
            db.SaveChanges();
        }

        [Fact]
        public void CompositeOperatingHour_GetsTheWeeklyHoursOfTheCompanysBranches()
        {
            using var db = new RetailCamControlPanelContext();
            long branchId = OperatingHourBranch(db);
            try
            {
                // The service is called directly with an admin token and returns the hours of
                // every branch of the token's company.
                MethodResponse response = new CompositeOperatingHourService().GetBranchOperatingHour(AToken("admin"));
                var payload = (BulkUpdateBranchOperatingHourAPIPayload)response.Data;
                // Single holds because the random company has only the one branch created above.
                BranchOperatingHourExternal hour = payload.BranchOperatingHour.Single();
                Assert.Equal((branchId, "Hours", 1, 9), (hour.BranchId, hour.BranchName, hour.Day, hour.StartTime.Hour));
            }
            finally
            {
                DropOperatingHourBranch(branchId);
            }
        }

        [Fact]
        public void CompositeOperatingHour_SetMergesOverlappingSpansOfADay()
        {
            using var db = new RetailCamControlPanelContext();
            long branchId = OperatingHourBranch(db);
            // A server identification row is added only when the table is empty, and the finally
            // block removes it only in that case.
            bool addedServer = !db.ServerIdentifications.Any();
            if (addedServer)
            {
                db.ServerIdentifications.Add(new ServerIdentifications { Guid = Guid.NewGuid().ToString().ToUpper() });
                db.SaveChanges();
            }
            try
            {
                var payload = new BulkUpdateBranchOperatingHourAPIPayload
                {
                    BranchOperatingHour = new List<BranchOperatingHourExternal>
                    {
                        new BranchOperatingHourExternal { BranchId = branchId, Day = 2, StartTime = new DateTime(2024, 1, 1, 8, 0, 0), EndTime = new DateTime(2024, 1, 1, 12, 0, 0) },
                        new BranchOperatingHourExternal { BranchId = branchId, Day = 2, StartTime = new DateTime(2024, 1, 1, 11, 0, 0), EndTime = new DateTime(2024, 1, 1, 17, 0, 0) }
                    },
                    BranchSpecialOperatingHour = new List<BranchSpecialOperatingHourExternal>()
                };
                // A "user" token has to be refused with the exact message, before the admin call
                // makes any change.
                MethodResponse refused = new CompositeOperatingHourService().SetBranchOperatingHour(AToken("user"), payload);
                Assert.Equal((false, "Only admin allowed to update branch operating hour"), (refused.IsSuccess, refused.Message));

                MethodResponse response = new CompositeOperatingHourService().SetBranchOperatingHour(AToken("admin"), payload);
                Assert.Equal((true, "Operating Hour updated"), (response.IsSuccess, response.Message));
                // A fresh context reads the saved rows, because db still tracks the day 1 row it
                // inserted. ToList runs before the HH:mm formatting, so that step happens in
                // memory.
                using var check = new RetailCamControlPanelContext();
                var hours = check.FfbranchOperatingHours.Where(w => w.BranchId == branchId).OrderBy(o => o.Day).ToList().Select(s => (s.Day, s.StartTime.ToString("HH:mm"), s.EndTime.ToString("HH:mm")));
                // Day 1 keeps its 09:00–18:00. The two overlapping day 2 spans, 08:00–12:00 and
                // 11:00–17:00, merge into one 08:00–17:00.
                Assert.Equal(new[] { (1, "09:00", "18:00"), (2, "08:00", "17:00") }, hours);
            }
            finally
            {
                DropOperatingHourBranch(branchId);
                if (addedServer)
                {
                    // Clears the whole table, which held no rows before this test added one.
                    db.ServerIdentifications.RemoveRange(db.ServerIdentifications);
                    db.SaveChanges();
                }
            }
        }
    }
}
