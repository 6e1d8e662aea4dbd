/*
 * Runs the counting tally, site-entrance allocation, raw-data parsing and import, and staff-hours
 * import against live databases under the shared Program fixture. Each test seeds rows and removes
 * them in finally blocks. Companies get random ids from 980000 up, and Branch saves an Ffbranches
 * row and returns it with its generated Id for later inserts and cleanup. Kafka output is read
 * back from per-topic JSON-lines files by KafkaMessages; each line wraps the produced record as a
 * JSON string under "message". Dated input mostly uses the fixed day 2031-05-06.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DataManagerAPI.Databases.RetailCamControlPanel;
using DataManagerAPI.Service;
using DataManagerAPI.ViewModels;
using FensaTix.Service;
using MySql.Data.MySqlClient;
using Newtonsoft.Json.Linq;
using VelbeMex.Enums;
using Xunit;
using static DataManagerAPI.Tests.TestDatabase;

namespace DataManagerAPI.Tests
{
    /// <summary>
    /// The data jobs nothing in the program calls, run as their callers would (the program's config and stand-ins
    /// up): the counting tally, the site entrance allocation, the bus facts to Kafka, and the data import (parse,
    /// import, staff hours).
    /// </summary>
    [Collection("Program")]
    public class DataRetrieverJobsTests
    {
        /// <summary>
        /// Midnight of 2031-05-06 with unspecified kind; the tally test turns it into Unix seconds
        /// at offset zero, and the other tests use it directly as a date.
        /// </summary>
        private static readonly DateTime Day = new DateTime(2031, 5, 6);

        public DataRetrieverJobsTests(ProgramFixture program)
        {
        }

        /// <summary>
        /// Random.Next(9999) returns 0 to 9998, so company ids run from 980000 to 989998.
        /// </summary>
        private static long NewCompanyId() => 980000 + new Random().Next(9999);

        /// <summary>
        /// Saves a non-deleted UTC branch whose code is "DRJ" plus 8 GUID hex characters;
        /// SaveChanges fills in the Id that callers use.
        /// </summary>
        private static Ffbranches Branch(long companyId)
        {
            using var db = new RetailCamControlPanelContext();
            var branch = new Ffbranches { CompanyId = companyId, BranchCode = "DRJ" + Guid.NewGuid().ToString("N").Substring(0, 8), BranchName = "DRJ test", Timezone = "UTC", IsDeleted = false };
            db.Ffbranches.Add(branch);
            db.SaveChanges();
            return branch;
        }

        private static List<JObject> KafkaMessages(string topic)
        {
            // Each topic has its own file in the working directory, and a missing file is read as
            // no messages.
            string file = Path.Combine(Directory.GetCurrentDirectory(), "KafkaMessages", topic + ".jsonl");
            // Each line is parsed twice: once as the outer record, then its "message" string as
            // the produced object.
            return File.Exists(file)
                ? File.ReadAllLines(file).Select(l => JObject.Parse(JObject.Parse(l)["message"].ToString())).ToList()
                : new List<JObject>();
        }

        [Fact]
        public void TallyCountingData_ReadsDruidButTheBulkSaveRefuses_AndRollsEverythingBack()
        {
            long companyId = NewCompanyId();
            var branch = Branch(companyId);
            // A branch with no cameras in the company whose figures are scaled.
            var scaledBranch = Branch(18828);
            // Daily summary rows store their date as Unix seconds, so Day is converted at UTC
            // offset zero to match.
            long dayStamp = new DateTimeOffset(Day, TimeSpan.Zero).ToUnixTimeSeconds();
            try
            {
                using (var db = new RetailCamControlPanelContext())
                {
                    // Seeds ValueIn 1 and status 2; the tally would replace these values if it
                    // saved, so the later checks can tell nothing was written.
                    db.FfbranchSummaryDailyReports.Add(new FfbranchSummaryDailyReports { BranchId = branch.Id, Date = dayStamp, ValueIn = 1, ValueOut = 1, AggregationStatus = 2 });
                    db.SaveChanges();
                }
                // Gives the tally a source row for the branch on Day with counts 12 and 10, values
                // that differ from the seeded 1.
                Sql("druid", "INSERT INTO `site-area-1d-counting-data` (__time, CompanyId, BranchId, AreaId, IsOperating, FC01, FC02) VALUES (@t, @c, @b, -1, TRUE, 12, 10)", ("@t", Day), ("@c", companyId), ("@b", branch.Id));

                var result = new DataTallyService().TallyCountingData(new TallyCountingDataPayload { Date = Day, CompanyIdList = new List<long> { companyId } });

                // The licence check of the bulk library stays in force: the run fails and writes nothing.
                Assert.False(result.IsSuccessful);
                Assert.Contains("licence is not valid", result.Message);
                using var check = new RetailCamControlPanelContext();
                var row = check.FfbranchSummaryDailyReports.Single(w => w.BranchId == branch.Id);
                Assert.Equal(1, row.ValueIn);
                Assert.Equal(2, row.AggregationStatus);
                // No hourly rows appear for the branch either, so the whole run was rolled back.
                Assert.Empty(check.FfbranchSummaryHourlyReports.Where(w => w.BranchId == branch.Id).ToList());
            }
            finally
            {
                Sql("druid", "DELETE FROM `site-area-1d-counting-data` WHERE BranchId = @b", ("@b", branch.Id));
                Sql("RetailCamControlPanel", "DELETE FROM FfbranchSummaryDailyReports WHERE BranchId = @b", ("@b", branch.Id));
                // Both branches are removed, including the one created only for the scaled
                // company.
                Sql("RetailCamControlPanel", "DELETE FROM Ffbranches WHERE Id IN (@b, @s)", ("@b", branch.Id), ("@s", scaledBranch.Id));
            }
        }

        [Fact]
        public void AllocateDeviceToSiteEntrance_LinksOnlySiteEntranceCountersNotYetLinked_SkippingRmaBranches()
        {
            long companyId = NewCompanyId();
            var branch = Branch(companyId);
            // If an identification row already exists its Guid is reused; insertedGuid records
            // whether this test must delete the one it made.
            string guid = null;
            bool insertedGuid = false;
            string tag = Guid.NewGuid().ToString("N").Substring(0, 8);
            string entrance = "SE" + tag, other = "OT" + tag, rma = "RM" + tag;
            long areaId;
            try
            {
                using (var db = new RetailCamControlPanelContext())
                {
                    guid = db.ServerIdentifications.Select(s => s.Guid).FirstOrDefault();
                    if (guid == null)
                    {
                        guid = "drj-" + tag;
                        Sql("RetailCamControlPanel", "INSERT INTO ServerIdentifications (Guid) VALUES (@g)", ("@g", guid));
                        insertedGuid = true;
                    }
                    // The area whose camera links the assertion reads after the allocation runs.
                    var area = new Ffareas { BranchId = branch.Id, Name = "Entrance", AreaCode = "E" + tag, AreaType = 1 };
                    db.Ffareas.Add(area);
                    foreach (var serial in new[] { entrance, other, rma })
                    {
                        db.Ffcameras.Add(new Ffcameras { BranchId = branch.Id, Serial = serial, CompanySerial = "C" + serial, CameraScalingFactor = 1 });
                        // All three counters report under the same server guid; the RMA counter's
                        // health check uses branch code "rma1234", while the others use the
                        // branch's real code.
                        db.CounterHealthChecks.Add(new CounterHealthChecks { ServerGuid = guid, Serial = serial, CompanySerial = "C" + serial, CompanyCode = "DRJ", BranchId = branch.Id, BranchCode = serial == rma ? "rma1234" : branch.BranchCode });
                    }
                    // The entrance and RMA counters count the site entrance; the other counts something else.
                    db.CounterUsageConfigurations.Add(new CounterUsageConfigurations { ServerGuid = guid, CounterSerial = entrance, UsageType = 1 });
                    db.CounterUsageConfigurations.Add(new CounterUsageConfigurations { ServerGuid = guid, CounterSerial = rma, UsageType = 1 });
                    db.CounterUsageConfigurations.Add(new CounterUsageConfigurations { ServerGuid = guid, CounterSerial = other, UsageType = 2 });
                    db.SaveChanges();
                    // SaveChanges has filled in the area's Id by this point, and it is kept for
                    // the query after the context is disposed.
                    areaId = area.Id;
                }

                // A separate context for the call keeps the entities tracked during seeding out of
                // the service's view.
                using (var db = new RetailCamControlPanelContext())
                {
                    new DataRetrieverService(db).AllocateDeviceToSiteEntrance(companyId);
                }

                using var check = new RetailCamControlPanelContext();
                // Joins the links to cameras so the assertion compares serials rather than
                // generated camera ids.
                var linked = (from l in check.AreaCameraLinks
                              join c in check.Ffcameras on l.CameraId equals c.Id
                              where l.AreaId == areaId
                              select c.Serial).ToList();
                // Only the entrance counter is linked: the other has usage type 2, and the RMA
                // counter is skipped because of its branch code.
                Assert.Equal(new[] { entrance }, linked);
            }
            finally
            {
                // MySQL's multi-table DELETE removes the links of this branch's cameras before the
                // cameras themselves are deleted.
                Sql("RetailCamControlPanel", "DELETE l FROM AreaCameraLinks l JOIN Ffcameras c ON c.Id = l.CameraId WHERE c.BranchId = @b", ("@b", branch.Id));
                Sql("RetailCamControlPanel", "DELETE FROM CounterUsageConfigurations WHERE CounterSerial IN (@s1, @s2, @s3)", ("@s1", entrance), ("@s2", other), ("@s3", rma));
                Sql("RetailCamControlPanel", "DELETE FROM CounterHealthChecks WHERE BranchId = @b", ("@b", branch.Id));
                Sql("RetailCamControlPanel", "DELETE FROM Ffcameras WHERE BranchId = @b", ("@b", branch.Id));
                Sql("RetailCamControlPanel", "DELETE FROM Ffareas WHERE BranchId = @b", ("@b", branch.Id));
                Sql("RetailCamControlPanel", "DELETE FROM Ffbranches WHERE Id = @b", ("@b", branch.Id));
                if (insertedGuid)
                {
                    Sql("RetailCamControlPanel", "DELETE FROM ServerIdentifications WHERE Guid = @g", ("@g", guid));
                }
            }
        }

        [Fact]
        public void AddDeviceToSiteEntranceArea_ThrowsWhenTheBranchHasNoSiteEntranceArea()
        {
            var branch = Branch(NewCompanyId());
            try
            {
                using (var db = new RetailCamControlPanelContext())
                {
                    // The branch gets a camera but no areas at all, so there is no site entrance
                    // area to add it to.
                    db.Ffcameras.Add(new Ffcameras { BranchId = branch.Id, Serial = "S" + branch.Id, CompanySerial = "CS" + branch.Id, CameraScalingFactor = 1 });
                    db.SaveChanges();
                }
                var error = Assert.Throws<FensaTix.TORTELIOException.TORTELIOException>(() => new SiteService().AddDeviceToSiteEntranceArea(branch.Id, "CS" + branch.Id));
                // The missing area is reported with error code 404.
                Assert.Equal(404, error.ErrorCode);
            }
            finally
            {
                Sql("RetailCamControlPanel", "DELETE FROM Ffcameras WHERE BranchId = @b", ("@b", branch.Id));
                Sql("RetailCamControlPanel", "DELETE FROM Ffbranches WHERE Id = @b", ("@b", branch.Id));
            }
        }

        [Fact]
        public void ParseRawData_SumsFiveMinuteBuckets_ThenImportFormattedData_ProducesEachBucketToKafka()
        {
            int companyId = (int)NewCompanyId();
            long branchId = 970000 + new Random().Next(9999);
            string raw = Path.Combine(Path.GetTempPath(), "drj-raw-" + branchId + ".csv");
            // The first two readings, 08:01:10 and 08:04:59, fall in the 08:00 bucket; 08:05:00
            // starts the next bucket.
            File.WriteAllLines(raw, new[]
            {
                "BranchId,AreaId,DateTime,In,Out",
                branchId + ",-1,2031-05-06T08:01:10,2,0",
                branchId + ",-1,2031-05-06T08:04:59,3,1",
                branchId + ",-1,2031-05-06T08:05:00,1,4",
            });
            try
            {
                var service = new DataImportService();
                // Granularity 1 selects the five-minute parsing, and the script name chooses the
                // parser.
                var parsed = service.ParseRawData(raw, companyId, (int)DataType.SiteInOutData, 1, "site_in_out_parser.py");
                Assert.True(parsed.IsSuccessful, parsed.Message);
                string parsedFile = (string)parsed.Data;
                // Expected sums: in 2+3=5 and out 0+1=1 for 08:00, then 1 and 4 for 08:05. Columns
                // are renamed to ValueDateTime, FC01 and FC02, and times gain a Z suffix.
                Assert.Equal(new[]
                {
                    "BranchId,AreaId,ValueDateTime,FC01,FC02",
                    branchId + ",-1,2031-05-06T08:00:00Z,5,1",
                    branchId + ",-1,2031-05-06T08:05:00Z,1,4",
                }, File.ReadAllLines(parsedFile));

                service.ImportFormattedData(parsedFile, (int)DataType.SiteInOutData, 1);

                // Filtering by the random branch id ignores messages that other runs left in the
                // topic file.
                var produced = KafkaMessages(SiteService.SiteInOutDataTopic).Where(m => (long)m["BranchId"] == branchId).ToList();
                Assert.Equal(2, produced.Count);
                // Bucket 08:00Z on Day is the first message, carrying the summed 5.
                Assert.Equal(Day.AddHours(8), produced[0]["ValueDateTime"].Value<DateTime>());
                Assert.Equal(5, (long)produced[0]["FC01"]);
                Assert.Equal(4, (long)produced[1]["FC02"]);
                // The granularity passed to the import travels in each message.
                Assert.Equal(1, (int)produced[1]["Granularity"]);
            }
            finally
            {
                File.Delete(raw);
            }
        }

        [Fact]
        public void ParseRawData_OnlyTheFiveMinuteGranularityRunsTheParser_AndABadLineFailsTheRun()
        {
            int companyId = (int)NewCompanyId();
            string raw = Path.Combine(Path.GetTempPath(), "drj-bad-" + companyId + ".csv");
            // One data line whose time can't be parsed.
            File.WriteAllLines(raw, new[] { "BranchId,AreaId,DateTime,In,Out", "1,-1,not a time,2,0" });
            try
            {
                var service = new DataImportService();
                // Granularity 0 gives a failed result with no file, even before the bad line
                // matters.
                var hourly = service.ParseRawData(raw, companyId, (int)DataType.SiteInOutData, 0, "site_in_out_parser.py");
                Assert.False(hourly.IsSuccessful);
                Assert.Null(hourly.Data);

                // At granularity 1 the single bad line fails the whole run, and no file path is
                // returned.
                var bad = service.ParseRawData(raw, companyId, (int)DataType.SiteInOutData, 1, "site_in_out_parser.py");
                Assert.False(bad.IsSuccessful);
                Assert.Null(bad.Data);
            }
            finally
            {
                File.Delete(raw);
            }
        }

        [Fact]
        public void ImportAreaStaffHours_StoresEachAreaDay_ReplacingADayHeld_AndRefusesUnknownAreas()
        {
            var branch = Branch(NewCompanyId());
            long areaId;
            using (var db = new RetailCamControlPanelContext())
            {
                var area = new Ffareas { BranchId = branch.Id, Name = "Floor", AreaCode = "F" + branch.Id, AreaType = 2 };
                db.Ffareas.Add(area);
                db.SaveChanges();
                areaId = area.Id;
            }
            try
            {
                var service = new DataImportService();
                // First import: 7.5 hours stamped 09:00 on Day.
                var first = service.ImportAreaStaffHours(new List<AreaStaffHours> { new AreaStaffHours { AreaId = areaId, Date = Day.AddHours(9), StaffHours = 7.5 } }, "token");
                Assert.True(first.IsSuccessful, first.Message);
                // A second import for the same area and day, stamped at midnight, replaces the
                // first.
                var second = service.ImportAreaStaffHours(new List<AreaStaffHours> { new AreaStaffHours { AreaId = areaId, Date = Day, StaffHours = 6 } }, "token");
                Assert.True(second.IsSuccessful, second.Message);

                // A known and an unknown area for the next day; the call fails and returns only
                // the unknown id.
                var unknown = service.ImportAreaStaffHours(new List<AreaStaffHours>
                {
                    new AreaStaffHours { AreaId = areaId, Date = Day.AddDays(1), StaffHours = 3 },
                    new AreaStaffHours { AreaId = -areaId, Date = Day.AddDays(1), StaffHours = 3 },
                }, "token");
                Assert.False(unknown.IsSuccessful);
                Assert.Equal(new List<long> { -areaId }, (List<long>)unknown.Data);

                using var check = new RetailCamControlPanelContext();
                var rows = check.AreaStaffHours.Where(w => w.AreaId == areaId).ToList();
                // A single row means the known area's next-day entry from the failed call wasn't
                // stored either.
                Assert.Single(rows);
                // The date is held as Day itself, not 09:00, with the 6 hours from the second
                // import.
                Assert.Equal(Day, rows[0].Date);
                Assert.Equal(6, rows[0].StaffHours);
            }
            finally
            {
                // Staff hours go first, then the area, then the branch.
                Sql("RetailCamControlPanel", "DELETE FROM AreaStaffHours WHERE AreaId = @a", ("@a", areaId));
                Sql("RetailCamControlPanel", "DELETE FROM Ffareas WHERE Id = @a", ("@a", areaId));
                Sql("RetailCamControlPanel", "DELETE FROM Ffbranches WHERE Id = @b", ("@b", branch.Id));
            }
        }
    }
}
