/*
 * Exercises DataRetrieverService's bus export, date helpers and bus API jobs against live MySQL
 * databases through the shared Sql helper. Each test seeds its own rows and deletes them in a
 * finally block. The rows are keyed by random GUIDs, random ids or a BDP-prefixed serial, so
 * reruns and leftovers don't collide. The class sits in the "Program" collection with
 * DataRetrieverJobsTests, so xUnit runs them one at a time with the program's config loaded. Each
 * service call goes through Service(), which builds a fresh service over a new
 * RetailCamControlPanelContext.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using DataManagerAPI.Databases.RetailCamControlPanel;
using DataManagerAPI.Service;
using DataManagerAPI.ViewModels;
using MySql.Data.MySqlClient;
using Xunit;
using DataManagerDb = DataManagerAPI.Databases.DataManager;
using static DataManagerAPI.Tests.TestDatabase;

namespace DataManagerAPI.Tests
{
    /// <summary>
    /// The bus parts of DataRetrieverService that nothing in the program calls (BusEPSData: the export to the
    /// time-series store and the date helpers; WebApiCalls: the buses' VIN, odometer and speed data and the station
    /// counting values), run with the program's config and the bus data API stand-in up, on rows each test makes.
    /// </summary>
    [Collection("Program")]
    public class BusDataPartsTests
    {
        /// <summary>
        /// Taking ProgramFixture makes xUnit set up the shared fixture before these tests run;
        /// nothing from it is used here, so the body is empty.
        /// </summary>
        public BusDataPartsTests(ProgramFixture program)
        {
        }

        /// <summary>
        /// A new context per call keeps entities tracked by one call from leaking into the next
        /// call in the same test.
        /// </summary>
        private static DataRetrieverService Service() => new DataRetrieverService(new RetailCamControlPanelContext());

        /// <summary>
        /// "BDP" plus the first 12 hex characters of a new GUID gives a 15-character serial that
        /// the test seeds by and cleans up by.
        /// </summary>
        private static string NewSerial() => "BDP" + Guid.NewGuid().ToString("N").Substring(0, 12);

        [Fact]
        public async Task GenerateBusEPSDataForDruid_PushesTheActiveStations_WritesOneRunBlockToItsLog_AndReturnsTheResponseAsCreated()
        {
            // Recording the log's length before the run lets the test read only the block this
            // call appends; a missing file counts as length 0.
            string log = Path.Combine(Directory.GetCurrentDirectory(), "BusDataGenrationLog.txt");
            long before = File.Exists(log) ? new FileInfo(log).Length : 0;
            Guid route = Guid.NewGuid(), trip = Guid.NewGuid(), trip2 = Guid.NewGuid(), station = Guid.NewGuid();
            // Seeds one active route for company 1 with active trips on two consecutive dates,
            // plus one active station, all keyed by fresh GUIDs.
            Sql("RetailCamControlPanel", "INSERT INTO BusRoutes (Id, CompanyId, IsActive, IsDeleted) VALUES (@route, 1, 1, 0); INSERT INTO BusTrips (Id, BusRouteId, Date, IsActive, IsDeleted) VALUES (@trip, @route, '2031-05-06', 1, 0), (@trip2, @route, '2031-05-07', 1, 0); INSERT INTO BusTripStations (Id, IsActive) VALUES (@station, 1)",
                ("@route", route.ToString()), ("@trip", trip.ToString()), ("@trip2", trip2.ToString()), ("@station", station.ToString()));
            // Emptying the time-series station table means the Any check below can only find a row
            // this call pushed.
            Sql("TimeseriesDB", "DELETE FROM BusTripStations");

            ResponseVM response;
            try
            {
                // The push is checked inside the try so it happens before the seeded source rows
                // are deleted.
                response = await Service().GenerateBusEPSDataForDruid(2, new DateTime(2031, 5, 6));
                Assert.True(new DataManagerAPI.Databases.TimeseriesDB.TimeseriesDBContext().BusTripStations.Any(s => s.Id == station));
            }
            finally
            {
                // Trips are deleted before the route they reference through BusRouteId.
                Sql("RetailCamControlPanel", "DELETE FROM BusTripStations WHERE Id = @station; DELETE FROM BusTrips WHERE Id IN (@trip, @trip2); DELETE FROM BusRoutes WHERE Id = @route",
                    ("@route", route.ToString()), ("@trip", trip.ToString()), ("@trip2", trip2.ToString()), ("@station", station.ToString()));
            }

            // The returned response is left as constructed, not successful and with null data,
            // even though the station was pushed.
            Assert.False(response.IsSuccessful);
            Assert.Null(response.Data);
            string run;
            // Opening read-only and seeking to the earlier length skips older runs; for example, a
            // 1000-byte log before the call makes reading start at byte 1000.
            using (var stream = new FileStream(log, FileMode.Open, FileAccess.Read))
            {
                stream.Seek(before, SeekOrigin.Begin);
                run = new StreamReader(stream).ReadToEnd();
            }
            // Splitting on \n and trimming \r lets the checks pass with either line ending, and
            // blank lines are dropped before indexing.
            var lines = run.Split('\n').Select(l => l.TrimEnd('\r')).Where(l => l.Length > 0).ToList();
            // A run block is framed by separator lines, with the log-on line and
            // StartDataProcessing as its next two lines.
            Assert.Equal("=========================================", lines.First());
            Assert.StartsWith("DataLogOn:", lines[1]);
            Assert.Equal("StartDataProcessing", lines[2]);
            Assert.Equal("=========================================", lines.Last());
            // No step of the run logged a failure.
            Assert.DoesNotContain(lines, l => l.Contains("failed at"));
            // The route's second trip date pushes nothing again.
            Assert.DoesNotContain(lines, l => l.Contains("Save State exception"));
        }

        [Fact]
        public async Task ProcessBusData_ListsTheMigrationsOfBothContexts_AndReturnsAnEmptyResponse()
        {
            // Runs with company id 1 and a single table name; the response comes back untouched,
            // so the flag is false and data and message are null.
            ResponseVM response = await Service().ProcessBusData(new long[] { 1 }, new[] { "x_20310506" });

            Assert.False(response.IsSuccessful);
            Assert.Null(response.Data);
            Assert.Null(response.Message);
        }

        [Fact]
        public void DayYesterdayStartForHumans_IsMidnightOfTheDayBeforeToday()
        {
            // Today is computed as UTC plus only the whole hours of the local offset, so a +05:30
            // zone adds 5 hours and drops the 30 minutes.
            DateTime today = DateTime.UtcNow.AddHours(TimeZoneInfo.Local.GetUtcOffset(DateTime.Now).Hours).Date;

            // Today 2031-05-06 would give 2031-05-05 00:00:00.
            Assert.Equal(today.AddDays(-1), Service().DayYesterdayStartForHumans());
        }

        [Fact]
        public void DayYesterdayEndForHumans_IsTheLastSecondOfTheDayBeforeToday()
        {
            DateTime today = DateTime.UtcNow.AddHours(TimeZoneInfo.Local.GetUtcOffset(DateTime.Now).Hours).Date;

            // One second before today's midnight; today 2031-05-06 gives 2031-05-05 23:59:59.
            Assert.Equal(today.AddSeconds(-1), Service().DayYesterdayEndForHumans());
        }

        [Fact]
        public void WeekStartForHumans_IsMondayMidnightOfThisWeek()
        {
            DateTime today = DateTime.UtcNow.AddHours(TimeZoneInfo.Local.GetUtcOffset(DateTime.Now).Hours).Date;

            DateTime start = Service().WeekStartForHumans();

            // Monday at midnight no more than six days back, so on a Monday the start is today
            // itself.
            Assert.Equal(DayOfWeek.Monday, start.DayOfWeek);
            Assert.Equal(TimeSpan.Zero, start.TimeOfDay);
            Assert.InRange((today - start).TotalDays, 0, 6);
        }

        [Fact]
        public void WeekEndForHumans_IsTheLastSecondOfSundayOfThisWeek()
        {
            DateTime today = DateTime.UtcNow.AddHours(TimeZoneInfo.Local.GetUtcOffset(DateTime.Now).Hours).Date;

            DateTime end = Service().WeekEndForHumans();

            // Sunday at 23:59:59 no more than six days ahead, so on a Sunday the end falls on
            // today.
            Assert.Equal(DayOfWeek.Sunday, end.DayOfWeek);
            Assert.Equal(new TimeSpan(23, 59, 59), end.TimeOfDay);
            Assert.InRange((end.Date - today).TotalDays, 0, 6);
        }

        [Fact]
        public void HandleBusVinOdometerSpeedData_AddsAFlowRowPerCount_ButTheBulkSaveRefuses_SoNothingIsWritten()
        {
            string serial = NewSerial();
            // Random.Next(99999) returns 0 to 99998, so the link id lies between 900000 and
            // 999998.
            long linkId = 900000 + new Random().Next(99999);
            // The trip link ties the new serial to site 7, trip 8 and station link 9, so the
            // handler can match the GPS and counting rows to a link.
            Sql("DataManager", "INSERT INTO BusBusTripLink (BusBusTripLinkId, Serial, SiteId, TripId, BusTripStationLinkId) VALUES (@id, @s, 7, 8, 9)", ("@id", linkId), ("@s", serial));
            try
            {
                // The reading and the count are dated five minutes back, with 4 and 3 as the two
                // counts.
                var gps = new List<BusGPSData> { new BusGPSData { serial = serial, lat = 1.5, @long = 103.8, averageSpeed = 20, maxSpeed = 40, odometer = 1200, modDate = DateTime.Now.AddMinutes(-5) } };
                var counting = new List<BusCountingData> { new BusCountingData { id = linkId, serial = serial, counting1 = 4, counting2 = 3, modDate = DateTime.Now.AddMinutes(-5) } };

                bool result = Service().HandleBusVinOdometerSpeedData(gps, counting);

                // The licence check of the bulk library stays in force: the error is logged and the call gives false.
                Assert.False(result);
                // A fresh DataManager context confirms that neither passenger-flow rows nor bus
                // rows exist for the serial.
                using var db = DataManagerDb.DBContext.Get();
                Assert.False(db.PassangerFlowData.Any(w => w.Serial == serial));
                Assert.False(db.BusData.Any(w => w.Serial == serial));
            }
            finally
            {
                Sql("DataManager", "DELETE FROM BusBusTripLink WHERE BusBusTripLinkId = @id", ("@id", linkId));
            }
        }

        [Fact]
        public async Task RetrieveBusVinOdometerSpeedData_FetchesTheWindowsBusesFromTheApi_AndStopsAtTheRefusedLastSeenDelete()
        {
            string serial = NewSerial();
            // The first window of trip links is ids 0 to 49.
            long linkId = 1 + new Random().Next(49);
            // Clearing the id first keeps a leftover row from making the insert fail.
            Sql("DataManager", "DELETE FROM BusBusTripLink WHERE BusBusTripLinkId = @id", ("@id", linkId));
            Sql("DataManager", "INSERT INTO BusBusTripLink (BusBusTripLinkId, Serial, SiteId, TripId, BusTripStationLinkId) VALUES (@id, @s, 7, 8, 9)", ("@id", linkId), ("@s", serial));
            // A GPS reading and no count: the handling writes nothing and the job goes on to the last-seen rows.
            Sql("busdata", "INSERT INTO BusGps (serial, lat, `long`, averageSpeed, maxSpeed, odometer, modDate) VALUES (@s, 1.5, 103.8, 20, 40, 1200, @d)", ("@s", serial), ("@d", DateTime.Now.AddMinutes(-5)));
            try
            {
                // With the reading present, the job reaches the last-seen delete and throws; the
                // second run below shows the other branch.
                var refused = await Assert.ThrowsAsync<InvalidOperationException>(() => Service().RetrieveBusVinOdometerSpeedData(new List<string>()));

                Assert.Contains("licence is not valid", refused.Message);

                // Without a GPS reading of the window's buses the API gives nothing and the job ends with false.
                Sql("busdata", "DELETE FROM BusGps WHERE serial = @s", ("@s", serial));
                Assert.False(await Service().RetrieveBusVinOdometerSpeedData(new List<string>()));
            }
            finally
            {
                Sql("DataManager", "DELETE FROM BusBusTripLink WHERE BusBusTripLinkId = @id", ("@id", linkId));
                // The GPS row is deleted again here in case an assertion failed before the in-test
                // delete.
                Sql("busdata", "DELETE FROM BusGps WHERE serial = @s", ("@s", serial));
            }
        }

        [Fact]
        public async Task RetrieveStationCountingValues_PostsTheInactiveTicketSales_AndSucceedsWithTheApisAnswer()
        {
            // Two ticket sales at one station and sale time, both inactive, with distinct CalDate
            // values, saved through EF rather than raw SQL.
            var ids = new[] { Guid.NewGuid(), Guid.NewGuid() };
            var station = Guid.NewGuid();
            var sold = new DateTime(2031, 5, 6, 9, 15, 0);
            using (var db = DataManagerDb.DBContext.Get())
            {
                db.BusTicketSalesDatas.Add(new BusTicketSalesDatas { Id = ids[0], BusTicketSalesDateId = 991001, BusTripId = Guid.NewGuid(), BusStationId = station, TicketSoldDateTime = sold, IsActive = false, CalDate = new DateTime(1900, 1, 1) });
                db.BusTicketSalesDatas.Add(new BusTicketSalesDatas { Id = ids[1], BusTicketSalesDateId = 991002, BusTripId = Guid.NewGuid(), BusStationId = station, TicketSoldDateTime = sold, IsActive = false, CalDate = new DateTime(1900, 1, 2) });
                db.SaveChanges();
            }
            // A station count ten minutes after the sale time, with 5 in and 2 out, for the job to
            // read from the bus data API.
            Sql("busdata", "INSERT INTO StationCounting (BusStationId, CountDateTime, CountIn, CountOut) VALUES (@st, @t, 5, 2)", ("@st", station.ToString()), ("@t", sold.AddMinutes(10)));
            try
            {
                // The job returns true once the API answers the posted sales.
                Assert.True(await Service().RetrieveStationCountingValues());
            }
            finally
            {
                Sql("DataManager", "DELETE FROM BusTicketSalesDatas WHERE Id IN (@a, @b)", ("@a", ids[0].ToString()), ("@b", ids[1].ToString()));
                Sql("busdata", "DELETE FROM StationCounting WHERE BusStationId = @st", ("@st", station.ToString()));
            }
        }
    }
}
