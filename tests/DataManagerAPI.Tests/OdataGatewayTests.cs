/*
 * Runs tests against the RetailCamControlPanel database for the workspace service and the gateway
 * controller, and tests the Excel export against that database plus a central MySQL database and
 * in-process hosts. The Workspace fixture inserts a branch, room, location, user and guest under a
 * random company id. Each test drives WorkspaceService or OdataController and reads the stored
 * rows back, and Dispose deletes them. Controller tests run over a DefaultHttpContext, with an
 * optional AToken header holding the hex of a UTF-16 JSON token. Export tests seed rows in both
 * databases, call GetDataList, unzip the workbook and search its XML, then clean up in finally.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using DataManagerAPI.Controllers;
using DataManagerAPI.Databases.RetailCamControlPanel;
using DataManagerAPI.Helpers;
using DataManagerAPI.Service;
using DataManagerAPI.ViewModels;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Hosting;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;
using Xunit;

namespace DataManagerAPI.Tests
{
    /// <summary>
    /// The Odata gateway's parts that answer without the running program: the workspace services over the
    /// RetailCamControlPanel database and the token checks that come before any upstream call. Each test writes rows
    /// with values of its own and removes them again.
    /// </summary>
    public class OdataGatewayTests
    {
        /// <summary>
        /// xUnit builds a new instance of the class for each test, so this call runs before every
        /// test here.
        /// </summary>
        public OdataGatewayTests()
        {
            SampleConfig.Use();
        }

        /// <summary>
        /// A company with a branch in Singapore (UTC+8), a room, a location, a user and a guest; this server's GUID is
        /// added when the table has none (the booking's Airflow run ids name it).
        /// </summary>
        private sealed class Workspace : IDisposable
        {
            /// <summary>
            /// Random.Shared.Next(100000000) returns 0 to 99999999, so the id falls between
            /// 900000000 and 999999999. It goes into codes, names and emails so these rows differ
            /// from other rows, and Dispose deletes by it.
            /// </summary>
            public readonly long CompanyId = 900000000L + Random.Shared.Next(100000000);
            public readonly Ffbranches Branch;
            public readonly Ffareas Room;
            public readonly Locations Location;
            public readonly Users User;
            public readonly WorkspaceGuests Guest;
            /// <summary>
            /// Holds the GUID this fixture inserted into ServerIdentifications, or null when the
            /// table already had a row.
            /// </summary>
            private readonly string addedServerGuid;

            public Workspace()
            {
                // Each context here is short-lived and disposed at the end of the block, so later
                // reads see only what was saved.
                using var db = new RetailCamControlPanelContext();
                Branch = new Ffbranches { CompanyId = CompanyId, BranchCode = "WS" + CompanyId, BranchName = "Workspace site", Timezone = "Asia/Singapore" };
                db.Ffbranches.Add(Branch);
                Location = new Locations { CompanyId = CompanyId, Name = "Level " + CompanyId };
                User = new Users { UserName = "host" + CompanyId, Name = "Host " + CompanyId, Email = $"host{CompanyId}@example.test" };
                Guest = new WorkspaceGuests { Name = "Guest " + CompanyId, Email = $"guest{CompanyId}@example.test", CompanyId = CompanyId, ServerGuid = Guid.NewGuid(), CreatedDateTime = DateTime.UtcNow };
                db.AddRange(Location, User, Guest);
                // This first save fills in Branch.Id, which the room needs as its BranchId. That
                // is why the room is created only after it.
                db.SaveChanges();
                Room = new Ffareas { BranchId = Branch.Id, Name = "Room " + CompanyId, AreaCode = "R" + CompanyId, AreaType = 1 };
                db.Ffareas.Add(Room);
                // Adds a server row only when the table is empty, so an existing row is left as it
                // is.
                if (!db.ServerIdentifications.Any())
                {
                    addedServerGuid = Guid.NewGuid().ToString();
                    db.ServerIdentifications.Add(new ServerIdentifications { Guid = addedServerGuid });
                }
                db.SaveChanges();
            }

            /// <summary>
            /// Defaults to an admin of the fixture's company. Passing companyId lets a test pose as
            /// another company. ServerGUID is fresh on every call, and the guest test compares the
            /// stored guest against the GUID of the token it passed.
            /// </summary>
            public AccessToken Token(string role = "admin", long? companyId = null)
            {
                return new AccessToken { UserID = User.Id, UserName = User.UserName, Role = role, CompanyID = companyId ?? CompanyId, ServerGUID = Guid.NewGuid().ToString() };
            }

            /// <summary>
            /// Sends three attendees: the host user, the guest, and user 1 with IsSelected false.
            /// The create test expects only two back, so unselected attendees are not kept.
            /// </summary>
            public RoomBookingObj Booking(DateTime start, long minutes)
            {
                return new RoomBookingObj
                {
                    RoomId = Room.Id,
                    BranchId = Branch.Id,
                    StartDateTime = start,
                    BookingDuration = minutes,
                    BookingTitle = "Planning",
                    Locations = Location.Id,
                    Attendees = new List<WorkspaceAttendeeVM>
                    {
                        new WorkspaceAttendeeVM { UserId = User.Id, WorkspaceUserType = 1, IsHost = true, IsSelected = true },
                        new WorkspaceAttendeeVM { UserId = Guest.Id, WorkspaceUserType = 2, IsSelected = true },
                        new WorkspaceAttendeeVM { UserId = 1, WorkspaceUserType = 1, IsSelected = false }
                    }
                };
            }

            /// <summary>
            /// Reads through a new context, so it sees what was saved rather than tracked entities.
            /// Single throws when the room has no booking with that display id, or more than one.
            /// </summary>
            public BookingSchedules StoredBooking(long bookingId)
            {
                using var db = new RetailCamControlPanelContext();
                return db.BookingSchedules.Single(b => b.AreaId == Room.Id && b.BookingId == bookingId);
            }

            /// <summary>
            /// Deletes children before the rows they point at. Attendees go first, matched through
            /// the booking ids, then schedules, location links and guests, then the room, branch,
            /// location and user. Guests are matched by CompanyId, so guests added by
            /// CreateWorkspaceGuest go too.
            /// </summary>
            public void Dispose()
            {
                using var db = new RetailCamControlPanelContext();
                // The ids are collected into a list first so the next query can test membership
                // with Contains.
                List<Guid> bookingIds = db.BookingSchedules.Where(b => b.AreaId == Room.Id).Select(b => b.Id).ToList();
                db.WorkspaceAttendees.RemoveRange(db.WorkspaceAttendees.Where(a => bookingIds.Contains(a.BookingId)));
                db.BookingSchedules.RemoveRange(db.BookingSchedules.Where(b => b.AreaId == Room.Id));
                db.LocationAreaLinks.RemoveRange(db.LocationAreaLinks.Where(l => l.AreaId == Room.Id));
                db.WorkspaceGuests.RemoveRange(db.WorkspaceGuests.Where(g => g.CompanyId == CompanyId));
                db.Ffareas.RemoveRange(db.Ffareas.Where(a => a.Id == Room.Id));
                db.Ffbranches.RemoveRange(db.Ffbranches.Where(b => b.Id == Branch.Id));
                db.Locations.RemoveRange(db.Locations.Where(l => l.Id == Location.Id));
                db.Users.RemoveRange(db.Users.Where(u => u.Id == User.Id));
                db.ServerIdentifications.RemoveRange(db.ServerIdentifications.Where(s => s.Guid == addedServerGuid));
                db.SaveChanges();
            }
        }

        /// <summary>
        /// Gives each call its own service and context, so no call sees another's tracked entities.
        /// </summary>
        private static WorkspaceService NewWorkspaceService()
        {
            return new WorkspaceService(new RetailCamControlPanelContext());
        }

        [Fact]
        public void CreateWorkspace_BooksTheRoomInUtcWithItsSelectedAttendees_AndReadsItBack()
        {
            using var workspace = new Workspace();
            // The start is read in the branch's time zone, UTC+8. The test expects 10:00 local to
            // be stored as 02:00 UTC.
            var start = new DateTime(2031, 5, 6, 10, 0, 0);

            BookingReturn booked = NewWorkspaceService().CreateWorkspace(workspace.Token(), workspace.Booking(start, 45));

            // The returned BookingId is a five-digit display number, not the schedule's Guid key.
            Assert.InRange(booked.BookingId, 10000, 99999);
            Assert.Equal("Planning", booked.BookingTitle);
            Assert.Equal(start, booked.BookingDateTime);
            Assert.Equal(45, booked.Duration);
            BookingSchedules stored = workspace.StoredBooking(booked.BookingId);
            Assert.Equal(new DateTime(2031, 5, 6, 2, 0, 0), stored.BookingStartDateTimeUtc);
            Assert.Equal(workspace.Branch.Id, stored.SiteId);
            Assert.Equal(workspace.User.Id, stored.UserId);

            // IsOccupied = true gives the status "IN USE". The schedule text runs from the local
            // start to start plus the duration, so 10:00 plus 45 minutes shows as 10:45 AM.
            ReturnRoomBookingObj details = NewWorkspaceService().GetRoomBookingDetails(workspace.Token(), new BookingScheduleVM { BookingScheduleId = stored.Id.ToString(), IsOccupied = true });
            Assert.Equal(booked.BookingId, details.BookingDisplayId);
            Assert.Equal("IN USE", details.RoomBookingStatus);
            Assert.Equal("10:00 AM - 10:45 AM", details.ScheduleStartEndTimeLocal);
            Assert.Equal(workspace.User.Name, details.BookedByPersonName);
            // Two attendees, because the third one in Booking is not selected.
            Assert.Equal(2, details.Attendees.Count);
            Assert.Contains(details.Attendees, a => a.Name == workspace.User.Name && a.IsHost);
            Assert.Contains(details.Attendees, a => a.Email == workspace.Guest.Email && !a.IsHost);
            using var db = new RetailCamControlPanelContext();
            // Creating a booking also links the room to the booking's location.
            Assert.True(db.LocationAreaLinks.Any(l => l.AreaId == workspace.Room.Id && l.LocationId == workspace.Location.Id));
        }

        [Fact]
        public void CreateWorkspace_BooksNothingOverAnotherBookingOfTheRoom()
        {
            using var workspace = new Workspace();
            // The first booking runs 9:00–10:00.
            var start = new DateTime(2031, 5, 7, 9, 0, 0);
            Assert.NotEqual(0, NewWorkspaceService().CreateWorkspace(workspace.Token(), workspace.Booking(start, 60)).BookingId);

            // A booking for 9:30–10:30 overlaps the first one, so it is refused with BookingId 0.
            // A booking for 10:00–10:30 starts exactly at the first one's end and is accepted, so
            // touching ends do not count as an overlap.
            Assert.Equal(0, NewWorkspaceService().CreateWorkspace(workspace.Token(), workspace.Booking(start.AddMinutes(30), 60)).BookingId);
            Assert.NotEqual(0, NewWorkspaceService().CreateWorkspace(workspace.Token(), workspace.Booking(start.AddMinutes(60), 30)).BookingId);
        }

        [Fact]
        public void WorkspaceServices_LeaveAnotherCompanysRoomAlone_ExceptForSuperadmin()
        {
            using var workspace = new Workspace();
            // A company id one higher than the fixture's makes this an admin of another company.
            AccessToken stranger = workspace.Token(companyId: workspace.CompanyId + 1);

            // The stranger is refused with BookingId 0. A superadmin from that same other company
            // books the room anyway.
            Assert.Equal(0, NewWorkspaceService().CreateWorkspace(stranger, workspace.Booking(new DateTime(2031, 5, 8, 9, 0, 0), 30)).BookingId);
            BookingReturn booked = NewWorkspaceService().CreateWorkspace(workspace.Token("superadmin", workspace.CompanyId + 1), workspace.Booking(new DateTime(2031, 5, 8, 9, 0, 0), 30));
            Guid id = workspace.StoredBooking(booked.BookingId).Id;

            // For another company's booking, the details come back with Guid.Empty and the update
            // returns 403. An unknown booking id returns 404 even for the owner.
            Assert.Equal(Guid.Empty, NewWorkspaceService().GetRoomBookingDetails(stranger, new BookingScheduleVM { BookingScheduleId = id.ToString() }).BookingId);
            Assert.Equal(403, NewWorkspaceService().UpdateWorkspace(stranger, new BookingScheduleObj { BookingId = id, configurationChanges = new List<ConfigurationChange>() }).Status);
            Assert.Equal(404, NewWorkspaceService().UpdateWorkspace(workspace.Token(), new BookingScheduleObj { BookingId = Guid.NewGuid() }).Status);
        }

        [Fact]
        public void UpdateWorkspace_AppliesTheChangesAndReplacesTheAttendees()
        {
            using var workspace = new Workspace();
            BookingReturn booked = NewWorkspaceService().CreateWorkspace(workspace.Token(), workspace.Booking(new DateTime(2031, 5, 9, 9, 0, 0), 30));
            Guid id = workspace.StoredBooking(booked.BookingId).Id;
            var attendees = new List<WorkspaceAttendeeVM> { new WorkspaceAttendeeVM { UserId = workspace.Guest.Id, WorkspaceUserType = 2, IsHost = true, IsSelected = true } };
            // Each change names a field and carries its value as a string. The start string is
            // read as branch-local time, so 14:30 is stored as 06:30 UTC. The duration of 90 moves
            // the local end to 16:00. The Attendees value is a JSON list that replaces both
            // earlier attendees with the guest alone, now as host.
            var changes = new List<ConfigurationChange>
            {
                new ConfigurationChange { DataType = "char", ConfigName = "BookingTitle", SelectedValue = "Review" },
                new ConfigurationChange { DataType = "char", ConfigName = "BookingStartDateTime", SelectedValue = "2031-05-09 14:30:00" },
                new ConfigurationChange { DataType = "char", ConfigName = "BookingDuration", SelectedValue = "90" },
                new ConfigurationChange { DataType = "char", ConfigName = "Attendees", SelectedValue = JsonConvert.SerializeObject(attendees) }
            };

            var response = NewWorkspaceService().UpdateWorkspace(workspace.Token(), new BookingScheduleObj { BookingId = id, configurationChanges = changes });

            // The response carries 200 and the refreshed booking details as Data.
            Assert.Equal(200, response.Status);
            BookingSchedules stored = workspace.StoredBooking(booked.BookingId);
            Assert.Equal("Review", stored.BookingTitle);
            Assert.Equal(90, stored.BookingDuration);
            Assert.Equal(new DateTime(2031, 5, 9, 6, 30, 0), stored.BookingStartDateTimeUtc);
            var details = Assert.IsType<ReturnRoomBookingObj>(response.Data);
            Assert.Equal(new DateTime(2031, 5, 9, 16, 0, 0), details.ScheduledEndDateTimeLocal);
            var attendee = Assert.Single(details.Attendees);
            Assert.Equal(workspace.Guest.Name, attendee.Name);
            Assert.True(attendee.IsHost);
        }

        [Fact]
        public void UpdateWorkspace_RefusesATimeThatOverlapsAnotherBooking()
        {
            using var workspace = new Workspace();
            NewWorkspaceService().CreateWorkspace(workspace.Token(), workspace.Booking(new DateTime(2031, 5, 10, 9, 0, 0), 60));
            BookingReturn later = NewWorkspaceService().CreateWorkspace(workspace.Token(), workspace.Booking(new DateTime(2031, 5, 10, 11, 0, 0), 60));
            Guid id = workspace.StoredBooking(later.BookingId).Id;
            // The later booking runs 11:00–12:00. Moving it to 9:30 would clash with the
            // 9:00–10:00 booking.
            var change = new ConfigurationChange { DataType = "char", ConfigName = "BookingStartDateTime", SelectedValue = "2031-05-10 09:30:00" };

            // The clash returns 409, and the next line checks that the stored local start is still
            // 11:00, so nothing was saved.
            Assert.Equal(409, NewWorkspaceService().UpdateWorkspace(workspace.Token(), new BookingScheduleObj { BookingId = id, configurationChanges = new List<ConfigurationChange> { change } }).Status);
            Assert.Equal(new DateTime(2031, 5, 10, 11, 0, 0), workspace.StoredBooking(later.BookingId).BookingStartDateTime);
        }

        [Fact]
        public void CreateWorkspaceGuest_AddsAGuestOfTheCallersCompanyOnce()
        {
            using var workspace = new Workspace();
            AccessToken token = workspace.Token();
            // The guest is sent without a company. The service fills in CompanyId and ServerGuid
            // from the token and CreatedBy from its user id.
            var guest = new WorkspaceGuests { Name = "Visitor", Email = $"visitor{workspace.CompanyId}@example.test" };

            ResponseVM created = NewWorkspaceService().CreateWorkspaceGuest(token, guest);
            // The second call uses the same email and is refused with the message checked below,
            // so only one row exists for Single to find.
            ResponseVM repeated = NewWorkspaceService().CreateWorkspaceGuest(token, guest);

            Assert.True(created.IsSuccessful);
            Assert.False(repeated.IsSuccessful);
            Assert.Equal("A guest with this email already exists.", repeated.Message);
            using var db = new RetailCamControlPanelContext();
            WorkspaceGuests stored = db.WorkspaceGuests.Single(g => g.Email == guest.Email);
            Assert.Equal(workspace.CompanyId, stored.CompanyId);
            Assert.Equal(workspace.User.Id, stored.CreatedBy);
            Assert.Equal(Guid.Parse(token.ServerGUID), stored.ServerGuid);
        }

        /// <summary>
        /// DefaultHttpContext gives the controller real Request and Response objects. The AToken
        /// header is set only when a value is passed, so Controller() alone is an unauthenticated
        /// request.
        /// </summary>
        private static OdataController Controller(string aToken = null)
        {
            var controller = new OdataController(new RetailCamControlPanelContext());
            controller.ControllerContext = new ControllerContext { HttpContext = new DefaultHttpContext() };
            if (aToken != null)
            {
                controller.Request.Headers["AToken"] = aToken;
            }
            return controller;
        }

        /// <summary>
        /// Serializes the token to JSON, encodes it as UTF-16 little-endian and writes the bytes as
        /// uppercase hex. For example, the opening brace 0x7B becomes "7B00".
        /// </summary>
        private static string HexToken(AccessToken token)
        {
            return Convert.ToHexString(Encoding.Unicode.GetBytes(JsonConvert.SerializeObject(token)));
        }

        [Fact]
        public void WorkspaceActions_AnswerUnauthorizedWithoutAToken_AndGetWorkspaceOkWithOne()
        {
            // Without AToken, each workspace action returns 401.
            Assert.Equal(401, Controller().GetWorkspace().Status);
            Assert.Equal(401, Controller().CreateWorkspace(new RoomBookingObj()).Status);
            Assert.Equal(401, Controller().UpdateWorkspace(new BookingScheduleObj()).Status);
            Assert.Equal(401, Controller().CreateWorkspaceGuest(new WorkspaceGuests()).Status);
            // A token holding only a user, a company and a role is enough for GetWorkspace to
            // return 200.
            Assert.Equal(200, Controller(HexToken(new AccessToken { UserID = 5, CompanyID = 6, Role = "admin" })).GetWorkspace().Status);
        }

        [Fact]
        public void ReadActions_AnswerForbiddenWithoutAToken_BeforeAnyUpstreamCall()
        {
            // This class does not use the StandInHosts fixture. Each read action must therefore
            // answer before calling any upstream host: it sets 403 on the response and returns a
            // JsonResult whose value is "Not Allowed.".
            foreach (Func<OdataController, JsonResult> action in new Func<OdataController, JsonResult>[] { c => c.FFBranches(), c => c.FfCameras(), c => c.AllServerDeviceView(), c => c.PublicHolidayLinks() })
            {
                OdataController controller = Controller();
                JsonResult result = action(controller);
                // The read actions report the refusal through Response.StatusCode, not through the
                // result type as the write actions below do.
                Assert.Equal(403, controller.Response.StatusCode);
                Assert.Equal("Not Allowed.", result.Value);
            }
        }

        [Fact]
        public void WriteActions_AnswerUnauthorizedWithoutAToken_BeforeAnyUpstreamCall()
        {
            // Without AToken, write actions return an UnauthorizedResult instead of a JsonResult.
            Assert.IsType<UnauthorizedResult>(Controller().PostLocations());
            Assert.IsType<UnauthorizedResult>(Controller().UpdateLocations(new { Id = 1 }));
            Assert.IsType<UnauthorizedResult>(Controller().DeleteLocations(new { Id = 1 }));
        }

    }

    /// <summary>
    /// The stand-in hosts (http://localhost:8901), started in this process for the tests of a class.
    /// </summary>
    public sealed class StandInHosts : IDisposable
    {
        /// <summary>
        /// Builds the host from the Stubs.Hosts program with no arguments. As an IClassFixture,
        /// xUnit creates it once for the test class and disposes it after the class's last test.
        /// </summary>
        private readonly IHost host = global::Stubs.Hosts.Program.CreateHostBuilder(new string[0]).Build();

        public StandInHosts()
        {
            // Start blocks until the host has started, so the tests run after it is listening.
            host.Start();
        }

        public void Dispose()
        {
            // Waits for shutdown to finish before disposing the host.
            host.StopAsync().Wait();
            host.Dispose();
        }
    }

    /// <summary>
    /// The Excel export of the Branch/Device views (&amp;export=true), with the central hosts' stand-ins. Each test writes
    /// rows with values of its own and removes them and its file again.
    /// </summary>
    public class OdataGatewayExportTests : IClassFixture<StandInHosts>
    {
        public OdataGatewayExportTests()
        {
            SampleConfig.Use();
        }

        /// <summary>
        /// Runs one parameterized statement on the central database. Each call opens its own
        /// connection and closes it again when the method returns.
        /// </summary>
        private static void Central(string sql, params (string, object)[] parameters)
        {
            using var connection = new MySqlConnection("Server=127.0.0.1;Database=central;Uid=dbuser;Pwd=DataManager-Sample-1");
            connection.Open();
            using var command = new MySqlCommand(sql, connection);
            foreach ((string name, object value) in parameters)
            {
                command.Parameters.AddWithValue(name, value);
            }
            command.ExecuteNonQuery();
        }

        /// <summary>
        /// The text of the workbook's sheets (the cells are written inline).
        /// </summary>
        private static string SheetsText(ExportViewModel export)
        {
            // An .xlsx file is a zip. Joining every entry under xl/ puts sheet names and cell
            // values into one string, so tests can match text like name="Devices".
            string path = Path.Combine(Utility.DataManagerApiPath, export.FilePath);
            using ZipArchive zip = ZipFile.OpenRead(path);
            return string.Concat(zip.Entries.Where(e => e.FullName.StartsWith("xl/")).Select(e => new StreamReader(e.Open()).ReadToEnd()));
        }

        /// <summary>
        /// The branch and device share serverGuid and companyId, with BranchId also set to
        /// companyId, so the export and the branch view can join them. The device is offline,
        /// unverified and carries an issue category, which feed the summary counts in the site
        /// test.
        /// </summary>
        private static (AllServerBranches Branch, AllServerDeviceView Device) ExportRows(RetailCamControlPanelContext db, string serverGuid, long companyId)
        {
            var branch = new AllServerBranches
            {
                ServerGuid = serverGuid, BranchId = companyId, BranchCode = "EX" + companyId, BranchName = "Export site", CompanyId = companyId,
                CompanyName = "Export Co " + companyId, SiteVerifiedDate = new DateTime(2024, 1, 2), UpdatedDateTime = DateTime.UtcNow
            };
            var device = new AllServerDeviceView
            {
                ServerGuid = serverGuid, Serial = "SN" + companyId, CompanySerial = "C-SN" + companyId, CompanyId = companyId, BranchId = companyId,
                BranchName = "Export site", CameraName = "Door", CameraFirmwareVersion = "4.2", IsOnline = 0, IsVerified = false, Server = "server-" + companyId,
                AccuracyAuditStage = 5, LastHeartBeat = DateTimeOffset.UtcNow.ToUnixTimeSeconds(), CustomerDataIssueCategory = "NOT ACCURATE"
            };
            db.AllServerBranches.Add(branch);
            db.AllServerDeviceView.Add(device);
            db.SaveChanges();
            return (branch, device);
        }

        [Fact]
        public void ExportDataToExcelService_DeviceExportWritesTheDevicesWithTheCentralHostsData()
        {
            string serverGuid = Guid.NewGuid().ToString();
            long companyId = 900000000L + Random.Shared.Next(100000000);
            // A random stage value from 100000 upward makes the central AccuracyAuditStages row
            // unique, and the expected "Stage N" text proves the export looked up the name.
            int stage = 100000 + Random.Shared.Next(100000000);
            using var db = new RetailCamControlPanelContext();
            var (branch, device) = ExportRows(db, serverGuid, companyId);
            // The device is changed after ExportRows saved it. The SaveChanges below stores the
            // new stage together with the health-check row.
            device.AccuracyAuditStage = stage;
            db.CounterHealthChecks.Add(new CounterHealthChecks { ServerGuid = serverGuid, Serial = device.Serial, BranchId = companyId, LastHeartBeatDateTime = new DateTime(2024, 2, 3, 4, 5, 6) });
            db.SaveChanges();
            Central("INSERT INTO PurchaseOrderDevices (Serial, PurchaseOrderDate) VALUES (@serial, '2023-11-12 08:00:00')", ("@serial", device.Serial));
            Central("INSERT INTO AccuracyAuditStages (StageValue, StageName) VALUES (@stage, @name)", ("@stage", stage), ("@name", "Stage " + stage));
            ExportViewModel export = null;
            try
            {
                // Wraps the device in an ODataResponse as the single row to export.
                var rows = new ODataResponse<AllServerDeviceView> { value = new List<AllServerDeviceView> { device } };
                // "Device" selects the device layout. The file path checked below includes "Export
                // Co" in its name.
                export = new ExportDataToExcelService(db).GetDataList("Device", "Export Co", rows, true);

                Assert.Null(export.ErrorMessage);
                Assert.StartsWith("ExportExcel/IssueTracker-Export Co-", export.FilePath);
                string text = SheetsText(export);
                Assert.Contains("name=\"Devices\"", text);
                Assert.Contains("Purchase Order Date", text);
                Assert.Contains(device.Serial, text);
                Assert.Contains(branch.BranchCode, text);
                // These check values from outside the device row: the branch's SiteVerifiedDate,
                // the heartbeat from CounterHealthChecks, the stage name and the central purchase
                // order date. Each is written as year-month-day hours:minutes:seconds.
                Assert.Contains("2024-01-02 00:00:00", text);
                Assert.Contains("2024-02-03 04:05:06", text);
                Assert.Contains("Stage " + stage, text);
                Assert.Contains("2023-11-12 08:00:00", text);
            }
            finally
            {
                // This finally block runs even when an assertion fails. It removes the central
                // rows, then the local rows, then the workbook file if one was written.
                Central("DELETE FROM PurchaseOrderDevices WHERE Serial = @serial", ("@serial", device.Serial));
                Central("DELETE FROM AccuracyAuditStages WHERE StageValue = @stage", ("@stage", stage));
                db.CounterHealthChecks.RemoveRange(db.CounterHealthChecks.Where(c => c.ServerGuid == serverGuid));
                db.AllServerDeviceView.RemoveRange(db.AllServerDeviceView.Where(d => d.ServerGuid == serverGuid));
                db.AllServerBranches.RemoveRange(db.AllServerBranches.Where(b => b.ServerGuid == serverGuid));
                db.SaveChanges();
                if (export?.FilePath != null)
                {
                    File.Delete(Path.Combine(Utility.DataManagerApiPath, export.FilePath));
                }
            }
        }

        [Fact]
        public void ExportDataToExcelService_MetaSiteExportWritesEachCompanysSummary()
        {
            string serverGuid = Guid.NewGuid().ToString();
            long companyId = 900000000L + Random.Shared.Next(100000000);
            using var db = new RetailCamControlPanelContext();
            var (branch, device) = ExportRows(db, serverGuid, companyId);
            ExportViewModel export = null;
            try
            {
                // Reads the branch view through a separate context after the rows were saved.
                // Single expects exactly one view row for this server GUID.
                AllServerBranchView site = new RetailCamControlPanelContext().AllServerBranchView.Single(b => b.ServerGuid == serverGuid);
                var rows = new ODataResponse<AllServerBranchView> { value = new List<AllServerBranchView> { site } };
                // "Site" selects the site layout, which adds a Summary sheet with one row per
                // company.
                export = new ExportDataToExcelService(db).GetDataList("Site", "Export Co", rows, true);

                Assert.Null(export.ErrorMessage);
                string text = SheetsText(export);
                Assert.Contains("name=\"Summary\"", text);
                Assert.Contains(branch.CompanyName, text);
                Assert.Contains(device.Server, text);
                // Company, 1 site, 1 device, 1 offline, its server, 1 unverified, 1 issue raised and FensaTix to act on it.
                Assert.Contains("<c r=\"B2\"><v>1</v></c><c r=\"C2\"><v>1</v></c><c r=\"D2\"><v>1</v></c>", text);
                // Row 2 is the first data row under the header and belongs to this test's only
                // company.
                Assert.Contains("<c r=\"F2\"><v>1</v></c><c r=\"H2\"><v>1</v></c><c r=\"I2\"><v>1</v></c><c r=\"J2\"><v>0</v></c>", text);
            }
            finally
            {
                // Deletes the device before the branch, then saves both removals together.
                db.AllServerDeviceView.RemoveRange(db.AllServerDeviceView.Where(d => d.ServerGuid == serverGuid));
                db.AllServerBranches.RemoveRange(db.AllServerBranches.Where(b => b.ServerGuid == serverGuid));
                db.SaveChanges();
                if (export?.FilePath != null)
                {
                    File.Delete(Path.Combine(Utility.DataManagerApiPath, export.FilePath));
                }
            }
        }
    }
}
