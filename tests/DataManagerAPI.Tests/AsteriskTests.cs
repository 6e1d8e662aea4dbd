/*
 * Exercises the CDR, FreePBX and internal dashboard query services against live MySQL databases
 * set up by SampleConfig. Each data test writes rows carrying a fresh GUID-based key (a src, a
 * device id or an agent name), runs the service with a filter on that key, and asserts on what
 * comes back. Its rows are deleted in a finally block, so a failing assertion still cleans up. The
 * last test reflects over every DbSet of the two Asterisk contexts and reads from each one, which
 * proves the mapped tables and columns exist in the loaded schema.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataManagerAPI.Databases;
using DataManagerAPI.Databases.CDRdb;
using DataManagerAPI.Databases.FreePBX;
using DataManagerAPI.Databases.InternalDashboard;
using DataManagerAPI.EnumItem;
using DataManagerAPI.Service;
using DataManagerAPI.ViewModels;
using Microsoft.EntityFrameworkCore;
using MySql.Data.MySqlClient;
using Xunit;

namespace DataManagerAPI.Tests
{
    public class AsteriskTests
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so the sample configuration is applied
        /// before each test, ahead of any connection string lookup through DBConnection.
        /// </summary>
        public AsteriskTests()
        {
            SampleConfig.Use();
        }

        /// <summary>
        /// Writes one cdr row with raw SQL rather than through the service under test. Only
        /// calldate, src, disposition and uniqueid vary; clid, dstchannel and duration 42 are fixed
        /// values that the first test reads back.
        /// </summary>
        private static void InsertCdr(string src, DateTime callDate, string uniqueid, string disposition)
        {
            using var connection = new MySqlConnection(DBConnection.Connect("CDRdbDF"));
            connection.Open();
            using var command = new MySqlCommand(
                "INSERT INTO cdr (calldate, clid, src, dst, dstchannel, lastapp, duration, disposition, uniqueid, cnum, cnam) " +
                "VALUES (@calldate, @clid, @src, '201', 'SIP/201-0000001a', 'Dial', 42, @disposition, @uniqueid, '0123456', 'Caller')", connection);
            command.Parameters.AddWithValue("@calldate", callDate);
            command.Parameters.AddWithValue("@clid", "\"Caller\" <0123456>");
            command.Parameters.AddWithValue("@src", src);
            command.Parameters.AddWithValue("@disposition", disposition);
            command.Parameters.AddWithValue("@uniqueid", uniqueid);
            command.ExecuteNonQuery();
        }

        /// <summary>
        /// Deletes every cdr row with the given src, which is all the rows one test inserted,
        /// because each test uses its own src.
        /// </summary>
        private static void DeleteCdr(string src)
        {
            using var connection = new MySqlConnection(DBConnection.Connect("CDRdbDF"));
            connection.Open();
            using var command = new MySqlCommand("DELETE FROM cdr WHERE src = @src", connection);
            command.Parameters.AddWithValue("@src", src);
            command.ExecuteNonQuery();
        }

        [Fact]
        public void CDRdbQueryDataService_GetWhereCDRData_ReturnsTheMatchingRows()
        {
            // A src of "test-" plus 32 hex digits keeps this test's rows apart from other data in
            // the shared cdr table.
            string src = "test-" + Guid.NewGuid().ToString("N");
            try
            {
                InsertCdr(src, new DateTime(2026, 1, 10, 9, 0, 0), "1767000000.1", "NO ANSWER");
                InsertCdr(src, new DateTime(2026, 3, 10, 9, 30, 15), "1772000000.2", "ANSWERED");

                // Only the March row is later than 1 Feb 2026, so exactly one row must match. The
                // January row shows that the date condition really reaches the query and is not
                // ignored.
                var after = new DateTime(2026, 2, 1);
                var rows = new CDRdbQueryDataService(new asteriskcdrdbContext()).GetWhereCDRData(w => w.Src == src && w.CallDate > after);

                var row = Assert.Single(rows);
                Assert.Equal(new DateTime(2026, 3, 10, 9, 30, 15), row.CallDate);
                Assert.Equal("1772000000.2", row.Uniqueid);
                Assert.Equal("ANSWERED", row.Disposition);
                Assert.Equal("\"Caller\" <0123456>", row.Clid);
                Assert.Equal("SIP/201-0000001a", row.Dstchannel);
                Assert.Equal(42, row.Duration);
            }
            finally
            {
                DeleteCdr(src);
            }
        }

        [Fact]
        public void CDRdbQueryDataService_GetAllCDRData_ReturnsEveryRow()
        {
            string src = "test-" + Guid.NewGuid().ToString("N");
            try
            {
                InsertCdr(src, new DateTime(2026, 1, 10, 9, 0, 0), "1767000000.3", "ANSWERED");
                InsertCdr(src, new DateTime(2026, 3, 10, 9, 0, 0), "1772000000.4", "BUSY");

                var rows = new CDRdbQueryDataService(new asteriskcdrdbContext()).GetAllCDRData();

                // GetAllCDRData returns the whole table, so the result is narrowed to this test's
                // src and the ids are sorted. The comparison then holds whatever row order the
                // database gives and whatever other rows exist.
                Assert.Equal(new[] { "1767000000.3", "1772000000.4" }, rows.Where(r => r.Src == src).Select(r => r.Uniqueid).OrderBy(u => u));
            }
            finally
            {
                DeleteCdr(src);
            }
        }

        [Fact]
        public void FreePBXQueryDataService_GetDeviceName_ReadsTheDevicesAskedFor()
        {
            // Ids are cut to their first 20 hex characters. A second device with another id is
            // stored so that the filter is seen to leave it out.
            string id = Guid.NewGuid().ToString("N").Substring(0, 20);
            string other = Guid.NewGuid().ToString("N").Substring(0, 20);
            using (var db = new asteriskContext())
            {
                db.Devices.Add(new Devices { Id = id, Tech = "sip", Dial = "SIP/" + id, Devicetype = "fixed", User = id, Description = "Front desk" });
                db.Devices.Add(new Devices { Id = other, Tech = "pjsip", Dial = "PJSIP/" + other, Devicetype = "fixed", User = other, Description = "Back office" });
                db.SaveChanges();
            }
            try
            {
                // The query runs on a fresh context, so the device comes from the database and not
                // from entities still tracked by the insert context.
                var devices = new FreePBXQueryDataService(new asteriskContext()).GetDeviceName(w => w.Id == id);

                var device = Assert.Single(devices);
                Assert.Equal("Front desk", device.Description);
                Assert.Equal("SIP/" + id, device.Dial);
            }
            finally
            {
                using var db = new asteriskContext();
                // Both devices are removed in one pass, whether or not the assertions passed.
                db.Devices.RemoveRange(db.Devices.Where(d => d.Id == id || d.Id == other));
                db.SaveChanges();
            }
        }

        [Fact]
        public void InternalDashboardService_GetInternalDashboardData_CountsTheCallsOfEachGraph()
        {
            string agent = "test-" + Guid.NewGuid().ToString("N");
            // Noon of the previous UTC day puts both calls in yesterday's buckets, whatever the
            // time of day the test runs.
            DateTime yesterdayNoon = DateTime.UtcNow.Date.AddDays(-1).AddHours(12);
            var answered = new FreePbxs { CallId = "\"Caller\" <0123456>", LastApp = "Dial", Disposition = "ANSWERED", CallType = "IN", DestinationName = agent, CallDate = yesterdayNoon };
            var missed = new FreePbxs { CallId = "\"Caller\" <0123456>", LastApp = "Dial", Disposition = "NO ANSWER", CallType = "IN", DestinationName = agent, CallDate = yesterdayNoon };
            using (var db = new InternalDashboardContext())
            {
                db.FreePbxs.AddRange(answered, missed);
                // SaveChanges fills in the generated Id of both entities, and the assertions below
                // compare against those ids.
                db.SaveChanges();
            }
            try
            {
                var graphs = new InternalDashboardService(new InternalDashboardContext())
                    .GetInternalDashboardData(new List<MetricCode?> { MetricCode.PS01, MetricCode.PS10, MetricCode.PS08 });

                // The graphs must come back in the order the metric codes were asked for: PS01,
                // PS10, PS08.
                Assert.Equal(new[] { "Daily Answered Call", "Answered Call By Person", "Missed Call by Hour" }, graphs.Select(g => g.GraphType));

                // Daily data is keyed by destination name. Only the answered call may appear,
                // dated at midnight of yesterday, so the missed call must be kept out of the
                // answered counts.
                var daily = (List<DailyCallDataVM>)((Dictionary<string, object>)graphs[0].Data)[agent];
                var day = Assert.Single(daily);
                Assert.Equal(yesterdayNoon.Date.ToString("yyyy-MM-dd HH:mm:ss"), day.Datetime);
                Assert.Equal(new List<long> { answered.Id }, day.IDs);

                var bands = ((Dictionary<string, Dictionary<string, List<object>>>)graphs[1].Data)[agent]["Data"].Cast<Dictionary<string, object>>().ToList();
                // The first age band, "0-7 days", holds yesterday's answered call alone, with a
                // count of 1.
                var lastWeek = (IncomingCallDataVM)bands[0]["0-7 days"];
                Assert.Equal(1, lastWeek.count);
                Assert.Equal(new List<long> { answered.Id }, lastWeek.IDs);

                // Missed calls are grouped per date string. Contains is used for the UKOfficeHour
                // entry of the second hourly slot because other missed calls in the shared table
                // may share that slot.
                var missedDay = ((List<object>)((ResponseDataVM)graphs[2].Data).Data).Cast<DailyMissCallVM>()
                    .Single(d => d.Date == yesterdayNoon.ToString("yyyy-MM-dd"));
                var ukHours = (IncomingCallDataVM)((Dictionary<string, object>)missedDay.HourlyData[1])["UKOfficeHour"];
                Assert.Contains(missed.Id, ukHours.IDs);
            }
            finally
            {
                using var db = new InternalDashboardContext();
                db.FreePbxs.RemoveRange(db.FreePbxs.Where(r => r.DestinationName == agent));
                db.SaveChanges();
            }
        }

        [Fact]
        public void EveryDbSetOfTheAsteriskContexts_ReadsFromTheLoadedSchema()
        {
            var contexts = new DbContext[] { new asteriskContext(), new asteriskcdrdbContext() };
            foreach (var db in contexts)
            {
                using (db)
                {
                    // Every property typed DbSet<T> is found by reflection, so a set added to a
                    // context is checked without changing this test.
                    var sets = db.GetType().GetProperties()
                        .Where(p => p.PropertyType.IsGenericType && p.PropertyType.GetGenericTypeDefinition() == typeof(DbSet<>))
                        .ToList();
                    Assert.NotEmpty(sets);
                    foreach (var set in sets)
                    {
                        // Enumerating runs a SELECT of every mapped column, so a missing table or
                        // column fails here.
                        foreach (var row in (IEnumerable<object>)set.GetValue(db))
                        {
                            // One row is enough because the SELECT has already run once
                            // enumeration starts. An empty table passes as well.
                            break;
                        }
                    }
                }
            }
        }
    }
}
