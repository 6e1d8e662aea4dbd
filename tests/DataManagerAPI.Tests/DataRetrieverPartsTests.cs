/*
 * Calls DataRetrieverService members directly, with no HTTP in between: GetData's PR01 and PR04
 * counts, both getOccupancyDataCrossApi overloads, getHeatmapPerson and
 * ProcessRetrievalDataOtherCrossApi. Each test seeds its own rows, through
 * RetailCamControlPanelContext or, for heat points, a raw MySQL insert. It then builds a fresh
 * service with its DataObjectInputVM, calls the member, checks what comes back or what was stored,
 * and deletes its rows in a finally block. xUnit makes a new instance for every test, so each test
 * gets its own random company id, server guid and window minute, and these keep its rows apart
 * from other runs. GetData's results are found as QueryOutputs rows stamped with the window time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataManagerAPI.Databases.RetailCamControlPanel;
using DataManagerAPI.EnumItem;
using DataManagerAPI.Service;
using DataManagerAPI.ViewModels;
using MySql.Data.MySqlClient;
using Xunit;

namespace DataManagerAPI.Tests
{
    /// <summary>
    /// The DataRetrieverService parts nothing in the program calls (CrossApiRetrieval: the cross-API retrieval,
    /// PRMetricData: GetData's PR metrics), run as a caller would, on rows each test makes (the program's config and
    /// stand-ins up).
    /// </summary>
    [Collection("Program")]
    public class DataRetrieverPartsTests
    {
        /// <summary>
        /// Random company id in 700000000 to 799999999; every seeded row carries it and each
        /// clean-up query is keyed on it, so leftovers of other runs don't match.
        /// </summary>
        private readonly long company = Random.Shared.NextInt64(700000000, 799999999);
        /// <summary>
        /// Server guid of the form drp- plus eight hex digits; the PR tests build other- plus this
        /// value as the server to leave out.
        /// </summary>
        private readonly string server = "drp-" + Guid.NewGuid().ToString("N").Substring(0, 8);
        /// <summary>
        /// Start of the query window: a random offset of 1 to 4,999,999 minutes past a fixed
        /// midnight; GetData outputs are matched and deleted by equality with this exact value.
        /// </summary>
        private readonly DateTime window = new DateTime(2040, 1, 1).AddMinutes(Random.Shared.Next(1, 5000000));

        /// <summary>
        /// The shared program fixture is only asked for and not kept; the collection attribute
        /// makes these tests share it with the rest of the collection.
        /// </summary>
        public DataRetrieverPartsTests(ProgramFixture program)
        {
        }

        /// <summary>
        /// Every call gets a new service on a new context, so state set on one service (DataInput,
        /// token, otherServerGuid) doesn't carry over to another.
        /// </summary>
        private static DataRetrieverService Service() => new DataRetrieverService(new RetailCamControlPanelContext());

        /// <summary>
        /// Inserts and saves one AllServerBranches row for the test company, with BranchCode DRP
        /// plus the id, which is what the PR04 test asks for by code. UpdatedDateTime is now unless
        /// the caller passes an older time.
        /// </summary>
        private AllServerBranches ServerBranch(long branchId, string serverGuid, int offlineDevices = 0, DateTime? updated = null)
        {
            using var db = new RetailCamControlPanelContext();
            var row = new AllServerBranches
            {
                CompanyId = company, CompanyName = "DRP company", ServerGuid = serverGuid, BranchId = branchId, BranchCode = "DRP" + branchId,
                BranchName = "DRP branch", OfflineDeviceCount = offlineDevices, OccupancyQualityScore = 100, CountingAggregationStatus = 2,
                UpdatedDateTime = updated ?? DateTime.UtcNow, SiteVerifiedDate = DateTime.UtcNow
            };
            db.AllServerBranches.Add(row);
            db.SaveChanges();
            return row;
        }

        /// <summary>
        /// Deletes the company's server-branch rows and any QueryOutputs at the window time, which
        /// are the rows GetData writes.
        /// </summary>
        private void DropServerBranches()
        {
            using var db = new RetailCamControlPanelContext();
            db.AllServerBranches.RemoveRange(db.AllServerBranches.Where(w => w.CompanyId == company));
            db.QueryOutputs.RemoveRange(db.QueryOutputs.Where(w => w.ValueDateTime == window));
            db.SaveChanges();
        }

        /// <summary>
        /// Builds the input that GetData and the cross-API methods read: the level, ids and codes,
        /// and a one-hour range from window to window plus one hour. With no metrics the list is
        /// empty.
        /// </summary>
        private DataObjectInputVM Input(DataRetrievalLevel level, List<long> ids, List<string> codes, params MetricVM[] metrics) => new DataObjectInputVM
        {
            WidgetId = "drp-widget",
            Query = new InputData { Type = level, TypeId = ids, TypeCode = codes, ValueDateTime = new ObjectTime { Start = window, End = window.AddHours(1) }, Metric = metrics.ToList() }
        };

        /// <summary>
        /// Reads back what GetData stored for one metric code at the window time; a new context
        /// sees the rows the service committed.
        /// </summary>
        private List<QueryOutputs> Stored(string metricCode)
        {
            using var db = new RetailCamControlPanelContext();
            return db.QueryOutputs.Where(w => w.ValueDateTime == window && w.MetricCode == metricCode).ToList();
        }

        /// <summary>
        /// Two saves are needed because the branch must get its generated Id before the area can
        /// point at it. The branch code is DRP plus eight hex digits so repeated runs don't clash;
        /// AreaCode is A plus the branch id.
        /// </summary>
        private (Ffbranches Branch, Ffareas Area) BranchWithArea()
        {
            using var db = new RetailCamControlPanelContext();
            var branch = new Ffbranches { CompanyId = company, BranchCode = "DRP" + Guid.NewGuid().ToString("N").Substring(0, 8), BranchName = "DRP site", Timezone = "Asia/Jakarta", IsDeleted = false };
            db.Ffbranches.Add(branch);
            db.SaveChanges();
            var area = new Ffareas { BranchId = branch.Id, Name = "DRP area", AreaCode = "A" + branch.Id, AreaType = 1, IsDeleted = false };
            db.Ffareas.Add(area);
            db.SaveChanges();
            return (branch, area);
        }

        /// <summary>
        /// Removes the children first (the minute readings of the branch's areas, its operating
        /// hours and its areas) and then the branch, all in one SaveChanges.
        /// </summary>
        private static void DropBranch(Ffbranches branch)
        {
            using var db = new RetailCamControlPanelContext();
            // Area ids are loaded into a list so the readings filter can use Contains on them.
            var areaIds = db.Ffareas.Where(w => w.BranchId == branch.Id).Select(s => s.Id).ToList();
            db.FfareaMinuteOccupancyValues.RemoveRange(db.FfareaMinuteOccupancyValues.Where(w => areaIds.Contains(w.AreaId)));
            db.FfbranchOperatingHours.RemoveRange(db.FfbranchOperatingHours.Where(w => w.BranchId == branch.Id));
            db.Ffareas.RemoveRange(db.Ffareas.Where(w => w.BranchId == branch.Id));
            db.Ffbranches.RemoveRange(db.Ffbranches.Where(w => w.Id == branch.Id));
            db.SaveChanges();
        }

        /// <summary>
        /// Adds one reading per (minute, occupancy) pair, stamped window plus that many minutes;
        /// for example, (61, 9) lands one minute past the one-hour range.
        /// </summary>
        private void Occupancy(long areaId, params (int Minute, int Occupancy)[] values)
        {
            using var db = new RetailCamControlPanelContext();
            db.FfareaMinuteOccupancyValues.AddRange(values.Select(v => new FfareaMinuteOccupancyValues { AreaId = areaId, ValueDateTime = window.AddMinutes(v.Minute), Occupancy = v.Occupancy }));
            db.SaveChanges();
        }

        [Fact]
        public void GetOccupancyDataCrossApi_ReadsEachAreasReadingsOnTheWindowsEndDay()
        {
            var (branch, area) = BranchWithArea();
            try
            {
                using (var db = new RetailCamControlPanelContext())
                {
                    // Hours for the window's weekday, from midnight to 23:00 of the window's date,
                    // so the reading at window has a slot to fall in.
                    db.FfbranchOperatingHours.Add(new FfbranchOperatingHours { BranchId = branch.Id, Day = (int)window.DayOfWeek, StartTime = window.Date, EndTime = window.Date.AddHours(23) });
                    db.SaveChanges();
                }
                var readings = new List<FfareaMinuteOccupancyValues> { new FfareaMinuteOccupancyValues { AreaId = area.Id, ValueDateTime = window, Occupancy = 3 } };

                // The test passes when this call returns without throwing; start and end are both
                // window.
                Service().getOccupancyDataCrossApi(readings, new List<Ffareas> { area }, area.Id, window, window, "", "drp-widget");
            }
            finally
            {
                DropBranch(branch);
            }
        }

        [Fact]
        public void GetData_PR04_CountsTheBranchesNamedByIdOrCode_LeavingOutTheOtherServer()
        {
            // Four consecutive ids from company*10, which fits in a long. Ids +0 and +2 are asked
            // for by id, +1 by its code (DRP plus id), and +3 not at all.
            long branchId = company * 10;
            ServerBranch(branchId, server);
            ServerBranch(branchId + 1, server);
            // This branch is on the server set as otherServerGuid below, so it is left out
            // although asked for by id; with +3 unnamed as well, the total is 2.
            ServerBranch(branchId + 2, "other-" + server);
            ServerBranch(branchId + 3, server);
            try
            {
                var service = Service();
                service.DataInput = Input(DataRetrievalLevel.Branch, new List<long> { branchId, branchId + 2 }, new List<string> { "DRP" + (branchId + 1) });
                service.DecryptedAccessToken = new AccessToken { Role = "admin" };
                service.otherServerGuid = "other-" + server;

                // QueryId 5 must reach the stored row unchanged.
                service.GetData(new MetricVM { QueryId = 5, DataSource = DataRetrievalDataSource.MSSQL, MetricCode = "PR04" });

                var row = Assert.Single(Stored("PR04"));
                Assert.Equal(2, row.Total);
                Assert.Equal(5, row.QueryId);
            }
            finally
            {
                DropServerBranches();
            }
        }

        [Fact]
        public void GetData_PR01_CountsRecentFlaggedBranchesForTheSuperadminOnly()
        {
            long branchId = company * 10;
            // Only this row is both flagged (2 offline devices) and updated today. Branch +1 has
            // no offline devices and +2 was updated three days back, so the superadmin count is 1.
            ServerBranch(branchId, server, offlineDevices: 2);
            ServerBranch(branchId + 1, server);
            ServerBranch(branchId + 2, server, offlineDevices: 1, updated: DateTime.UtcNow.Date.AddDays(-3));
            try
            {
                var service = Service();
                service.DataInput = Input(DataRetrievalLevel.Branch, new List<long> { branchId, branchId + 1, branchId + 2 }, new List<string>());
                service.otherServerGuid = "other-" + server;
                var metric = new MetricVM { QueryId = 1, DataSource = DataRetrievalDataSource.MSSQL, MetricCode = "PR01" };

                // The same service runs twice with only the role changed: as admin nothing is
                // stored, as superadmin one row.
                service.DecryptedAccessToken = new AccessToken { Role = "admin" };
                service.GetData(metric);
                Assert.Empty(Stored("PR01"));

                service.DecryptedAccessToken = new AccessToken { Role = "superadmin" };
                service.GetData(metric);
                Assert.Equal(1, Assert.Single(Stored("PR01")).Total);
            }
            finally
            {
                DropServerBranches();
            }
        }

        [Fact]
        public void GetOccupancyDataCrossApi_GivesTheMinuteOccupancyOfTheBranchesAreasInTheWindow()
        {
            var (branch, area) = BranchWithArea();
            // Readings at minutes 0, 30 and 61; the window ends at minute 60, so only the first
            // two come back.
            Occupancy(area.Id, (0, 3), (30, 5), (61, 9));
            try
            {
                // The branch is named only by its code, and the id list is empty.
                var rows = Service().getOccupancyDataCrossApi(Input(DataRetrievalLevel.Branch, new List<long>(), new List<string> { branch.BranchCode }), new AccessToken(), "other");

                Assert.Equal(new[] { (window, 3L), (window.AddMinutes(30), 5L) }, rows.Select(r => (r.LocalDateTime, r.SO01)));
                // Each row carries the company, branch, area id and area name of the seeded data.
                Assert.All(rows, r => Assert.Equal((company, branch.Id, area.Id, "DRP area"), (r.CompanyId, r.BranchId, r.AreaId, r.AreaName)));
            }
            finally
            {
                DropBranch(branch);
            }
        }

        [Fact]
        public void GetOccupancyDataCrossApi_WithAreaList_AsWrittenKeepsNoResult()
        {
            var (branch, area) = BranchWithArea();
            try
            {
                var allOccupancy = new List<FfareaMinuteOccupancyValues> { new FfareaMinuteOccupancyValues { AreaId = area.Id, ValueDateTime = window, Occupancy = 4 } };

                // The branch has no operating hours, so no slot filters the readings; the method returns its
                // success flag, which nothing sets.
                Assert.False(Service().getOccupancyDataCrossApi(allOccupancy, new List<Ffareas> { area }, area.Id, window, window.AddHours(1), "0", "drp-widget"));
            }
            finally
            {
                DropBranch(branch);
            }
        }

        [Fact]
        public void GetHeatmapPerson_SumsTheFloorPlansHeatPointsOverTheWindow()
        {
            // The floor plan id reuses the company id, and the rows are stamped with the company,
            // so the clean-up by CompanyId clears them.
            long floorplanId = company;
            using (var connection = new MySqlConnection("Server=127.0.0.1;Database=cubejs;Uid=dbuser;Pwd=DataManager-Sample-1"))
            {
                connection.Open();
                // Heat points as (x, y, count, minute). Point (1,2) gets 3 at minute 0 and 4 at
                // minute 15, totalling 7. Point (5,5) gets 1 at minute 15 and 9 at minute 60, the
                // window's end, which the expected 1.0 leaves out.
                foreach (var (x, y, count, minute) in new[] { (1, 2, 3, 0), (1, 2, 4, 15), (5, 5, 1, 15), (5, 5, 9, 60) })
                {
                    var insert = new MySqlCommand("INSERT INTO floor_heatmap_15minute (FloorplanId, CompanyId, BranchId, DeviceSerial, X, Y, Count, Time) VALUES (@f, @c, @b, 'S1', @x, @y, @n, @t)", connection);
                    insert.Parameters.AddWithValue("@f", floorplanId);
                    insert.Parameters.AddWithValue("@c", company);
                    insert.Parameters.AddWithValue("@b", company + 1);
                    insert.Parameters.AddWithValue("@x", x);
                    insert.Parameters.AddWithValue("@y", y);
                    insert.Parameters.AddWithValue("@n", count);
                    insert.Parameters.AddWithValue("@t", window.AddMinutes(minute));
                    insert.ExecuteNonQuery();
                }
            }
            try
            {
                // Area level, with the floor plan id as the only id.
                var output = Service().getHeatmapPerson(Input(DataRetrievalLevel.Area, new List<long> { floorplanId }, new List<string>()), new AccessToken());

                Assert.Equal("drp-widget", output.WidgetId);
                // Meta must hold a List<FloorPlanHeatMap> with exactly one entry, for the one
                // floor plan.
                var heatMap = Assert.Single(Assert.IsType<List<FloorPlanHeatMap>>(output.Meta));
                Assert.Equal(new[] { (1, 2, 7.0), (5, 5, 1.0) }, heatMap.HeatPoints.Select(p => (p.X, p.Y, p.Value)).OrderBy(p => p.Item1));
            }
            finally
            {
                // Deletes every heat point of the company in the cubejs database, however many the
                // insert loop added.
                using var connection = new MySqlConnection("Server=127.0.0.1;Database=cubejs;Uid=dbuser;Pwd=DataManager-Sample-1");
                connection.Open();
                var delete = new MySqlCommand("DELETE FROM floor_heatmap_15minute WHERE CompanyId = @c", connection);
                delete.Parameters.AddWithValue("@c", company);
                delete.ExecuteNonQuery();
            }
        }

        [Fact]
        public void ProcessRetrievalDataOtherCrossApi_RunsTheOccupancyAndMapMetricsOfEachWidget()
        {
            var (branch, area) = BranchWithArea();
            // A single reading at window gives the occupancy metric data to work on.
            Occupancy(area.Id, (0, 3));
            try
            {
                // One metric of each kind, an occupancy count and a heat map query, each chosen by
                // QueryId.
                var input = Input(DataRetrievalLevel.Branch, new List<long> { branch.Id }, new List<string>(),
                    new MetricVM { QueryId = (int)MetricType.OccupancyCount }, new MetricVM { QueryId = (int)QueryType.HeatMap });

                // As written it builds each widget's answer and keeps none: it must run both metric kinds through.
                var error = Record.Exception(() => Service().ProcessRetrievalDataOtherCrossApi(new List<DataObjectInputVM> { input }, new AccessToken(), "other"));
                Assert.Null(error);
            }
            finally
            {
                DropBranch(branch);
            }
        }
    }
}
