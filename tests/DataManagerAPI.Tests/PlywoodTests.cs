/*
 * Exercises PlywoodService against rows written straight into the druid database. FullExpression
 * chains the service's builders into one expression: YAML to configuration, a date range unioned
 * with a branch filter, the dataset, the measures, and an hour-then-branch split. The tests send
 * that expression through GetPlywoodResponse, or through Utility.QueryPlywood into
 * ProcessPlywoodRollingSum. One test hands in an unknown cube to see the error passed on, and
 * another pulls FC01_1 per company and day. Each test tags its rows with fresh branch or company
 * ids and deletes them in finally, so tests sharing the Program collection do not see each other's
 * data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataManagerAPI.Helpers;
using DataManagerAPI.Service;
using DataManagerAPI.ViewModels;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;
using static DataManagerAPI.Tests.TestDatabase;

namespace DataManagerAPI.Tests
{
    /// <summary>
    /// PlywoodService (nothing in the program calls it; run as its caller would, the Plywood stand-in up): a query
    /// built with its expression builders, flattened; a failed call; the running sums seeded from the reset data.
    /// </summary>
    [Collection("Program")]
    public class PlywoodTests
    {
        /// <summary>
        /// Names the data cube in TurniloYaml and also the druid table the rows go into, so the
        /// expressions built here read the rows that Insert writes.
        /// </summary>
        private const string Cube = "site-area-1m-data";
        /// <summary>
        /// Midnight UTC at the start of the queried day; the date range runs from Day to
        /// Day.AddDays(1), and every row is placed at hours counted from it.
        /// </summary>
        private static readonly DateTime Day = new DateTime(2032, 3, 4, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// Takes the shared fixture so the program's hosts are running before any test does;
        /// nothing of it is kept.
        /// </summary>
        public PlywoodTests(ProgramFixture program)
        {
        }

        /// <summary>
        /// One cube with a time dimension and a Branch dimension whose values go through the
        /// branch_name lookup. That is why filters and results use "Name &lt;id&gt;" rather than
        /// the raw BranchId. The two sum measures are the ones the tests ask for.
        /// </summary>
        private const string TurniloYaml = @"
dataCubes:
  - name: site-area-1m-data
    dimensions:
      - name: Time
        title: Time
        kind: time
        druidColumn: __time
      - name: BranchId
        title: Branch
        kind: string
        druidColumn: BranchId
        lookUpKey: branch_name
    measures:
      - measures:
          - name: FC01_1_Sum
            metricCode: FC01_1
            formulaKey: sum
          - name: FC05_Sum
            metricCode: FC05
            formulaKey: sum
";

        /// <summary>
        /// The expression a caller builds with PlywoodService from the Turnilo configuration: the day's rows of the
        /// branches named, the measures over them, split by hour and then by branch.
        /// </summary>
        private static string FullExpression(List<string> measures, params string[] branchNames)
        {
            // The service reads the YAML only after turning it into JSON, so the configuration
            // model is deserialized from that JSON.
            var config = JsonConvert.DeserializeObject<TurniloConfigurationVM>(PlywoodService.ConvertYamlToJson(TurniloYaml));
            // Both conditions are unioned into one filter: a row must fall in the day and belong
            // to one of the branch names given, so a row on the next day or of another branch
            // drops out.
            string filter = PlywoodService.UnionExpressions(PlywoodService.ConstructDateRangeExpression(Day, Day.AddDays(1)),
                PlywoodService.ConstructFilterExpression("Branch", typeof(string), config, Cube, branchNames.ToList()));
            // The filter is applied to the whole dataset under the name "main", which the measure
            // and split steps then build on.
            string second = PlywoodService.ApplyExpression(PlywoodService.ConstructDataSetExpression(), PlywoodService.DateAndFilterExpressionReferToDataSet(filter), "main");
            second = PlywoodService.ConstructFullMeasureExpression(measures, second, config, Cube);
            // The split list is ordered: an hourly time split (ISO 8601 PT1H) comes first, then
            // Branch nested inside each hour, so each Time bucket holds its branches.
            var splits = new List<object> { new Dictionary<string, string> { { "Time", "PT1H" } }, "Branch" };
            return PlywoodService.ConstructFullSplitExpression(splits, measures, second, config, Cube);
        }

        private static string Payload(List<string> measures, string branchName)
        {
            return PlywoodService.DataCubeExpression(Cube, "0.1", FullExpression(measures, branchName));
        }

        /// <summary>
        /// A prefixed random six-digit id, used as a BranchId so this run's rows can be found and
        /// deleted; each call makes a new Random.
        /// </summary>
        private static string Tag() => "PW" + new Random().Next(100000, 999999);

        /// <summary>
        /// Rows of the 1-minute datasource for a branch (FC01_1, FC05), with its name in the branch_name lookup.
        /// </summary>
        private static void Insert(string branch, params (DateTime Time, int Fc01, int Fc05)[] rows)
        {
            // The lookup row gives the branch the display name "Name <branch>", the form that
            // filters and results compare against.
            Sql("druid", "INSERT INTO lookups VALUES ('branch_name', @b, @n)", ("@b", branch), ("@n", "Name " + branch));
            foreach (var row in rows)
            {
                // Every row gets CompanyId '77', AreaId '-1' and IsOperating true; only the time
                // and the two metric values vary.
                Sql("druid", "INSERT INTO `site-area-1m-data` (__time, CompanyId, BranchId, AreaId, IsOperating, FC01_1, FC05) VALUES (@t, '77', @b, '-1', TRUE, @f1, @f5)",
                    ("@t", row.Time), ("@b", branch), ("@f1", row.Fc01), ("@f5", row.Fc05));
            }
        }

        /// <summary>
        /// Removes a branch's lookup entry and its rows from both tables, including reset rows that
        /// only the rolling-sum test writes; it is called from finally so a failed assertion still
        /// cleans up.
        /// </summary>
        private static void Clean(params string[] branches)
        {
            foreach (string branch in branches)
            {
                Sql("druid", "DELETE FROM lookups WHERE LookupName = 'branch_name' AND LookupKey = @b", ("@b", branch));
                Sql("druid", "DELETE FROM `site-area-1m-data` WHERE BranchId = @b", ("@b", branch));
                Sql("druid", "DELETE FROM `site-area-reset-data` WHERE BranchId = @b", ("@b", branch));
            }
        }

        [Fact]
        public void GetPlywoodResponse_FlattensTheHourlyBranchSplitOfTheDayAndBranchAsked()
        {
            string branch = Tag(), other = Tag();
            try
            {
                // Worked case: the 09:00 and 09:30 rows fall in the 09:00 hour (3 + 4 = 7), 10:00
                // gives 5, and the 01:00 row on the next day lies outside the date range, so
                // exactly two hours remain.
                Insert(branch, (Day.AddHours(9), 3, 0), (Day.AddHours(9).AddMinutes(30), 4, 0), (Day.AddHours(10), 5, 0), (Day.AddDays(1).AddHours(1), 100, 0));
                // The other branch has a 09:00 row of 50; its absence from the result shows the
                // branch filter holds.
                Insert(other, (Day.AddHours(9), 50, 0));

                // The token's CompanyID 77 is the CompanyId the rows were written with.
                var result = PlywoodService.GetPlywoodResponse(Payload(new List<string> { "FC01_1_Sum" }, "Name " + branch), new AccessToken { Role = "admin", CompanyID = 77 }, "", 0);

                Assert.Equal(200, result.Status);
                // The flattened data is a JSON array with one row per hour and branch, each row
                // holding the branch name, the measure, a Time range and a _Type column per
                // measure.
                var rows = JArray.Parse((string)result.Data);
                Assert.Equal(2, rows.Count);
                Assert.All(rows, r => Assert.Equal("Name " + branch, (string)r["BranchId"]));
                Assert.Equal(new[] { 7.0, 5.0 }, rows.Select(r => (double)r["FC01_1_Sum"]));
                Assert.Equal(Day.AddHours(9), ((DateTime)rows[0]["Time"]["start"]).ToUniversalTime());
                // The second bucket starts at 10:00, so an end of 11:00 confirms hour-long
                // buckets.
                Assert.Equal(Day.AddHours(11), ((DateTime)rows[1]["Time"]["end"]).ToUniversalTime());
                Assert.Equal("NUMBER", (string)rows[0]["FC01_1_Sum_Type"]);
            }
            finally
            {
                Clean(branch, other);
            }
        }

        [Fact]
        public void GetPlywoodResponse_PassesOnAFailedPlywoodCallAsItsStatusAndError()
        {
            // A cube name absent from the configuration, paired with a bare dataset expression,
            // makes the query fail.
            string payload = PlywoodService.DataCubeExpression("no-such-cube", "0.1", PlywoodService.ConstructDataSetExpression());

            var result = PlywoodService.GetPlywoodResponse(payload, new AccessToken { Role = "admin", CompanyID = 77 }, "", 0);

            // The failing status and its message are passed on rather than turned into a success.
            Assert.Equal(400, result.Status);
            Assert.Contains("unknown data cube", result.Error);
        }

        [Fact]
        public void RollingSum_RunsEachBranchOnFromItsResetCheckpoint()
        {
            string branch = Tag(), other = Tag();
            try
            {
                // This branch's FC05 values: 2 and 1 in the 09:00 hour, -1 in the 10:00 hour.
                Insert(branch, (Day.AddHours(9), 0, 2), (Day.AddHours(9).AddMinutes(30), 0, 1), (Day.AddHours(10), 0, -1));
                Insert(other, (Day.AddHours(9), 0, 1), (Day.AddHours(10), 0, 2));
                // A checkpoint of 10 at the start of the day, for this branch only; the other
                // branch has none and so starts from zero.
                Sql("druid", "INSERT INTO `site-area-reset-data` (__time, CompanyId, BranchId, AreaId, DataType, PeopleTypeId, `Value`) VALUES (@t, '77', @b, '-1', 'OPHOUR_CHKPNT-FC', '1', 10)", ("@t", Day), ("@b", branch));
                string filter = "(BranchId = '" + branch + "' OR BranchId = '" + other + "')";
                var plywood = Utility.QueryPlywood(PlywoodService.DataCubeExpression(Cube, "0.1", FullExpression(new List<string> { "FC05_Sum" }, "Name " + branch, "Name " + other)), "");
                // The reset rows are read with a SQL query limited to the two branches; they are
                // the second input that ProcessPlywoodRollingSum takes.
                var reset = Utility.QueryDruid("{\"query\": \"SELECT AreaId, LOOKUP(AreaId, 'area_name') As AreaName, BranchId, LOOKUP(BranchId, 'branch_name') As BranchName, PeopleTypeId, \\\"Value\\\", __time FROM \\\"site-area-reset-data\\\" WHERE " + filter + "\"}");
                // Both raw queries must succeed before the rolling sum is checked; on failure
                // their messages explain why.
                Assert.True(plywood.IsSuccessful && reset.IsSuccessful, plywood.Message + reset.Message);

                string rolled = PlywoodService.ProcessPlywoodRollingSum(plywood.Message, reset.Message);

                // The result nests: the outer split holds the hour buckets, and each bucket has an
                // inner split by branch.
                var hours = JObject.Parse(rolled)["result"]["data"][0]["SPLIT"]["data"];
                double Value(int hour, string b) => (double)hours[hour]["SPLIT"]["data"].Single(d => (string)d["BranchId"] == "Name " + b)["FC05_Sum"];
                // Worked: for this branch, 10 + (2 + 1) = 13 in the first hour, then 13 + (-1) =
                // 12; for the other branch, 0 + 1 = 1, then 1 + 2 = 3.
                Assert.Equal(13.0, Value(0, branch));
                Assert.Equal(12.0, Value(1, branch));
                Assert.Equal(1.0, Value(0, other));
                Assert.Equal(3.0, Value(1, other));
            }
            finally
            {
                Clean(branch, other);
            }
        }

        [Fact]
        public void FootfallOfCompanies_ComesFromPlywoodsFlattenedExport_PerDay()
        {
            // A fresh company id keeps these rows apart from all others; finally deletes them by
            // CompanyId.
            string company = "plyco" + Guid.NewGuid().ToString("N").Substring(0, 8);
            try
            {
                // Daily worked case: the 4th has 3 + 4 = 7 across two branches, the 5th has 5, and
                // the 7th lies past End (Day plus two days), so it is left out.
                foreach (var (time, branch, count) in new[] { ("2032-03-04 09:00", "1", 3), ("2032-03-04 10:00", "2", 4), ("2032-03-05 09:00", "1", 5), ("2032-03-07 09:00", "1", 100) })
                {
                    Sql("druid", "INSERT INTO `site-area-1m-data` (__time, CompanyId, BranchId, AreaId, IsOperating, FC01_1) VALUES (@time, @company, @branch, '1', 1, @count)",
                        ("@time", DateTime.Parse(time)), ("@company", company), ("@branch", branch), ("@count", count));
                }
                // Asks for the SUM of FC01_1 for this company alone, split by company and by day.
                var payload = new ObjectPayload
                {
                    Dimension = new ObjectDimension { Company = new List<string> { company } },
                    Split = new ObjectSplit { Company = true, TimeResolution = "Daily" },
                    Time = new ObjectTime { Start = Day, End = Day.AddDays(2) },
                    MetricCodes = new List<MetricCodeVM> { new MetricCodeVM { MetricCode = "FC01_1", AggregationMode = new List<string> { "SUM" } } }
                };
                var metric = new DataManagerAPI.DataObject.FC01_1();
                // The token has the superadmin role and no CompanyID set.
                metric.pullData(payload, new AccessToken { Role = "superadmin" });
                // Sorted by date, so the order in which the rows come back is not relied on.
                Assert.Equal(new[] { (Day, 7), (Day.AddDays(1), 5) }, metric.Data.Select(d => (d.DateTime.Value.ToUniversalTime(), d.FC01_1_SUM.Value)).OrderBy(d => d.Item1));
                Assert.All(metric.Data, d => Assert.Equal(company, d.CompanyName));
            }
            finally
            {
                Sql("druid", "DELETE FROM `site-area-1m-data` WHERE CompanyId = @company", ("@company", company));
            }
        }
    }
}
