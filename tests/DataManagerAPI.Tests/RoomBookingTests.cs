/*
 * Tests the room booking, area space and label endpoints from end to end. Each test builds a Room,
 * which writes a fresh company's rows straight into the database. It then calls the running
 * program over HTTP through Send and checks the JSON answer, the rows the program left behind, and
 * what the host at Hosts recorded as Airflow DAG runs and pushed label images. Send signs each
 * request with a hex-encoded AccessToken built from the Room. Json fails the test on any
 * non-success HTTP status, so refusals such as 400, 403, 404 and 409 are read from a Status or
 * Error field inside a successful answer. Room.Dispose deletes by query rather than by tracked
 * entity, so rows the program created for the room's areas, label or company are removed too.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using DataManagerAPI.Databases.RetailCamControlPanel;
using DataManagerAPI.ViewModels;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace DataManagerAPI.Tests
{
    /// <summary>
    /// Room booking, area spaces and electronic shelf labels through the running program (BookingRoom/…,
    /// ElectronicShelfLabel/…), with the Airflow and label access point stand-ins on :8901. Each test writes a company
    /// of its own (a branch in Singapore, UTC+8, open all day, a room with a space configuration, a location, a user who
    /// may reach the branch, a label template and a label) and removes it again.
    /// </summary>
    [Collection("Program")]
    public class RoomBookingTests
    {
        /// <summary>
        /// One base address serves two kinds of path: the Airflow REST paths under api/v1 and the
        /// label paths under esl/.
        /// </summary>
        private const string Hosts = "http://localhost:8901/";
        /// <summary>
        /// A single static client is shared by every test, since HttpClient is built to be reused
        /// across requests.
        /// </summary>
        private static readonly HttpClient HostsClient = new HttpClient { BaseAddress = new Uri(Hosts) };
        /// <summary>
        /// xUnit injects the fixture for the "Program" collection, and it runs the tests of one
        /// collection one at a time.
        /// </summary>
        private readonly ProgramFixture program;

        public RoomBookingTests(ProgramFixture program)
        {
            this.program = program;
        }

        /// <summary>
        /// Owns one test company and everything under it; a test creates it with using, so Dispose
        /// runs even when an assertion fails.
        /// </summary>
        private sealed class Room : IDisposable
        {
            /// <summary>
            /// Random.Shared.Next(100000000) gives 0 to 99999999, so ids fall between 800000000 and
            /// 899999999. Every code, name and serial below is built from this number, so queries
            /// in the tests and in Dispose can find this Room's rows and no others.
            /// </summary>
            public readonly long CompanyId = 800000000L + Random.Shared.Next(100000000);
            /// <summary>
            /// The same value goes into AllServerBranches and into the token's ServerGUID, so the
            /// token and the branch record agree.
            /// </summary>
            public readonly string ServerGuid = Guid.NewGuid().ToString();
            public readonly Ffbranches Branch;
            public readonly Ffareas Area;
            public readonly Ffareas OtherArea;
            public readonly Locations Location;
            public readonly Users User;
            public readonly Esltemplates Template;
            public readonly EslTags Label;

            /// <summary>
            /// Rows are saved in three rounds because later rows need ids the database generates.
            /// The first save sets Branch.Id, Location.Id and User.Id. The second sets the two area
            /// ids and Template.Id. The third adds the configuration and label, which refer to
            /// those ids.
            /// </summary>
            public Room()
            {
                using var db = new RetailCamControlPanelContext();
                db.Companies.Add(new Companies { Id = CompanyId, CompanyName = "Rooms " + CompanyId, CompanyCode = "RB" + CompanyId });
                Branch = new Ffbranches { CompanyId = CompanyId, BranchCode = "RB" + CompanyId, BranchName = "Booking site " + CompanyId, Timezone = "Asia/Singapore" };
                Location = new Locations { CompanyId = CompanyId, Name = "Level " + CompanyId };
                User = new Users { UserName = "booker" + CompanyId, Name = "Booker " + CompanyId, Email = $"booker{CompanyId}@example.test", CompanyCode = "RB" + CompanyId };
                db.AddRange(Branch, Location, User);
                db.SaveChanges();
                Area = new Ffareas { BranchId = Branch.Id, Name = "Room " + CompanyId, AreaCode = "ROOM" + CompanyId, AreaType = 1, FollowSiteOperatingHour = true };
                OtherArea = new Ffareas { BranchId = Branch.Id, Name = "Other room " + CompanyId, AreaCode = "OTHER" + CompanyId, AreaType = 1, FollowSiteOperatingHour = true };
                db.Ffareas.AddRange(Area, OtherArea);
                // Access is granted to this branch only, which is what makes a request for another
                // branch's area come back as 403.
                db.FfuserAccesses.Add(new FfuserAccesses { UserId = User.Id, BranchId = Branch.Id });
                db.AllServerBranches.Add(new AllServerBranches { BranchId = Branch.Id, CompanyId = CompanyId, ServerGuid = ServerGuid, Timezone = "Asia/Singapore", BranchName = Branch.BranchName });
                // One row for each day number 0 to 6, so bookings on any weekday fall inside
                // operating hours.
                for (int day = 0; day < 7; day++)
                {
                    db.FfbranchOperatingHours.Add(new FfbranchOperatingHours { BranchId = Branch.Id, Day = day, StartTime = new DateTime(2000, 1, 1, 0, 0, 0), EndTime = new DateTime(2000, 1, 1, 23, 59, 0) });
                }
                Template = new Esltemplates { CompanyCode = "RB" + CompanyId, TemplateName = "Room label", EslModel = 2, UsageType = 2, TemplateJsonObject = TemplateJson };
                db.Esltemplates.Add(Template);
                db.SaveChanges();
                // Only Area gets a configuration; OtherArea has none. This is why
                // GetConfiguredSpaceBookingList returns exactly one space.
                db.AreaSpaceConfigurations.Add(new AreaSpaceConfigurations { Id = Guid.NewGuid(), AreaId = Area.Id, CompanyId = CompanyId, IncludeInWorkspaceAutomationApp = true, BookingTimeGranularity = 30 });
                // The label uses the template above but belongs to no area until Link is called.
                Label = new EslTags { Id = Guid.NewGuid(), BranchId = Branch.Id, Serial = "ESL" + CompanyId, CounterSerial = "FFC" + CompanyId, EsltemplateId = Template.Id };
                db.EslTags.Add(Label);
                db.SaveChanges();
            }

            /// <summary>
            /// Builds the token that Send encodes; role defaults to "admin", and the other fields
            /// mirror this Room's user, company and server.
            /// </summary>
            public AccessToken Token(string role = "admin")
            {
                return new AccessToken { UserID = User.Id, UserName = User.UserName, Role = role, CompanyID = CompanyId, CompanyCode = "RB" + CompanyId, ServerGUID = ServerGuid };
            }

            /// <summary>
            /// Tests that expect a label serial in the answer call this first, since a label only
            /// shows up for an area through this link row.
            /// </summary>
            public void Link()
            {
                using var db = new RetailCamControlPanelContext();
                db.EslAreaSpaceLinks.Add(new EslAreaSpaceLinks { Id = Guid.NewGuid(), AreaId = Area.Id, EslId = Label.Id });
                db.SaveChanges();
            }

            /// <summary>
            /// A booking of the room starting at the given UTC time (stored in Singapore time, UTC+8).
            /// </summary>
            public BookingSchedules Booking(DateTime startUtc, long minutes, int status = 1)
            {
                // Writes the booking directly, without going through the program, so the program
                // never starts Airflow runs for it. The local start is the UTC start plus 8 hours;
                // for example 02:00 UTC is stored as 10:00. Duration is in minutes. The tests pass
                // status 2 for a cancelled booking and leave 1 for an active one.
                using var db = new RetailCamControlPanelContext();
                var booking = new BookingSchedules
                {
                    Id = Guid.NewGuid(), BookingId = Random.Shared.Next(10000, 99999), SiteId = Branch.Id, LocationId = Location.Id, AreaId = Area.Id,
                    UserId = User.Id, BookingTitle = "Stand-up", BookingStartDateTime = startUtc.AddHours(8), BookingStartDateTimeUtc = startUtc,
                    BookingDuration = minutes, BookingTypeEnum = 2, BookingStatus = status
                };
                db.BookingSchedules.Add(booking);
                db.SaveChanges();
                return booking;
            }

            /// <summary>
            /// Covers both areas, so a booking the program moves or creates in OtherArea is still
            /// counted.
            /// </summary>
            public List<BookingSchedules> Bookings()
            {
                using var db = new RetailCamControlPanelContext();
                return db.BookingSchedules.Where(b => b.AreaId == Area.Id || b.AreaId == OtherArea.Id).ToList();
            }

            /// <summary>
            /// Removes rows by query in one SaveChanges. This also catches rows the program created
            /// and the fixture never tracked: amenities, images, location links, label action logs
            /// and extra locations.
            /// </summary>
            public void Dispose()
            {
                using var db = new RetailCamControlPanelContext();
                List<long> areaIds = new List<long> { Area.Id, OtherArea.Id };
                db.BookingSchedules.RemoveRange(db.BookingSchedules.Where(b => areaIds.Contains(b.AreaId)));
                db.LocationAreaLinks.RemoveRange(db.LocationAreaLinks.Where(l => areaIds.Contains(l.AreaId)));
                // Links are matched by label as well as by area, so a link from this label to an
                // area of another company is removed too.
                db.EslAreaSpaceLinks.RemoveRange(db.EslAreaSpaceLinks.Where(l => areaIds.Contains(l.AreaId) || l.EslId == Label.Id));
                db.AreaSpaceConfigurations.RemoveRange(db.AreaSpaceConfigurations.Where(c => areaIds.Contains(c.AreaId)));
                db.AreaSpaceAmenities.RemoveRange(db.AreaSpaceAmenities.Where(c => areaIds.Contains(c.AreaId)));
                db.AreaSpaceImages.RemoveRange(db.AreaSpaceImages.Where(c => areaIds.Contains(c.AreaId)));
                db.EslactionLogs.RemoveRange(db.EslactionLogs.Where(l => l.EslSerial == Label.Serial));
                db.EslTags.RemoveRange(db.EslTags.Where(t => t.Id == Label.Id));
                db.Esltemplates.RemoveRange(db.Esltemplates.Where(t => t.Id == Template.Id));
                db.FfbranchOperatingHours.RemoveRange(db.FfbranchOperatingHours.Where(h => h.BranchId == Branch.Id));
                db.AllServerBranches.RemoveRange(db.AllServerBranches.Where(b => b.BranchId == Branch.Id));
                db.FfuserAccesses.RemoveRange(db.FfuserAccesses.Where(a => a.UserId == User.Id));
                db.Ffareas.RemoveRange(db.Ffareas.Where(a => areaIds.Contains(a.Id)));
                db.Ffbranches.RemoveRange(db.Ffbranches.Where(b => b.Id == Branch.Id));
                // Matching by company rather than by Location.Id also removes locations made
                // through CreateLocation.
                db.Locations.RemoveRange(db.Locations.Where(l => l.CompanyId == CompanyId));
                db.Users.RemoveRange(db.Users.Where(u => u.Id == User.Id));
                db.Companies.RemoveRange(db.Companies.Where(c => c.Id == CompanyId));
                db.SaveChanges();
            }
        }

        // A 296 x 128 label (LN29): the room name in red at the top, the booking status and time in black, a QR code.
        private static readonly string TemplateJson = JsonConvert.SerializeObject(new
        {
            FixedItemList = new object[]
            {
                new { Name = "AreaName", Content = "Room", Order = 1, Coordinates = "4, 4", WidthHeight = "200, 30", Alignment = 0, TextFont = "DejaVu Sans, 16pt, style=Bold", Color = new { Foreground = 2, Background = 0 }, Type = 0 },
                new { Name = "Status", Content = "FREE", Order = 2, Coordinates = "0, 4", WidthHeight = "200, 30", Alignment = 0, TextFont = "DejaVu Sans, 14pt", Color = new { Foreground = 3, Background = 0 }, Type = 0, RelativePosition = new { TemplateItemName = "AreaName", Side = 3 } },
                new { Name = "Qr", Content = "room", Order = 3, Coordinates = "210, 20", WidthHeight = "80, 80", Alignment = 0, Color = new { Foreground = 3, Background = 0 }, Type = 1 }
            }
        });

        /// <summary>
        /// With room null, no AToken header is sent; with body null, the request has no content.
        /// The call blocks on Result, so each request finishes before the next step.
        /// </summary>
        private HttpResponseMessage Send(HttpMethod method, string path, Room room, object body = null, string role = "admin")
        {
            var request = new HttpRequestMessage(method, path);
            if (room != null)
            {
                // The token JSON is encoded as UTF-16 bytes and then as uppercase hex, two
                // characters per byte. For example, the opening "{" becomes "7B00".
                request.Headers.Add("AToken", Convert.ToHexString(Encoding.Unicode.GetBytes(JsonConvert.SerializeObject(room.Token(role)))));
            }
            if (body != null)
            {
                request.Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
            }
            return program.Authorized().SendAsync(request).Result;
        }

        /// <summary>
        /// The failure message holds the status code and the raw body, so a rejected call shows
        /// why. Only successful answers are parsed.
        /// </summary>
        private static JToken Json(HttpResponseMessage response)
        {
            string body = response.Content.ReadAsStringAsync().Result;
            Assert.True(response.IsSuccessStatusCode, response.StatusCode + " " + body);
            return JToken.Parse(body);
        }

        /// <summary>
        /// Lists the runs of one DAG and returns their dag_run_id values.
        /// </summary>
        private static List<string> AirflowRunIds(string dagId)
        {
            var request = new HttpRequestMessage(HttpMethod.Get, $"api/v1/dags/{dagId}/dagRuns");
            // Uses Basic authentication, with the user and password joined by a colon and
            // Base64-encoded.
            request.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes("airflow:airflow")));
            return ((JArray)Json(HostsClient.SendAsync(request).Result)["dag_runs"]).Select(r => r["dag_run_id"].ToString()).ToList();
        }

        /// <summary>
        /// A run counts as belonging to a booking when its id contains the booking Guid in
        /// uppercase. Guid.ToString gives lowercase, hence the ToUpper.
        /// </summary>
        private static bool HasRun(string dagId, Guid bookingId)
        {
            return AirflowRunIds(dagId).Any(id => id.Contains(bookingId.ToString().ToUpper()));
        }

        /// <summary>
        /// StartDateTime is Singapore local time, not UTC. Locations carries the single location id
        /// of the Room.
        /// </summary>
        private static object RoomBooking(Room room, DateTime startLocal, long minutes)
        {
            return new { RoomId = room.Area.Id, BranchId = room.Branch.Id, StartDateTime = startLocal, BookingDuration = minutes, BookingTitle = "Review", Locations = room.Location.Id };
        }

        /// <summary>
        /// UTC plus 8 hours, cut to the whole minute; for example 01:23:45 UTC gives 09:23:00. The
        /// result has Unspecified kind, so it serializes without an offset.
        /// </summary>
        private static DateTime SingaporeNow()
        {
            DateTime now = DateTime.UtcNow.AddHours(8);
            return new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, 0);
        }

        [Fact]
        public void SaveAreaSpaceConfiguration_AppliesTheChanges_RefusesAnAreaOutOfReach_AndDeleteRemovesThem()
        {
            // The first call saves three typed changes for the room and checks them in the
            // database. The second call names area 1, which is outside the token's branch, and
            // expects 403. The third call deletes the configuration together with its amenities.
            using var room = new Room();
            var changes = new[]
            {
                new { DataType = "bool", ConfigName = "ShowDateTime", SelectedValue = "True" },
                new { DataType = "char", ConfigName = "theme", SelectedValue = "dark" },
                new { DataType = "amenity", ConfigName = "publicAmenities", SelectedValue = "tv, coffee" }
            };
            // The amenity value "tv, coffee" is expected to become two rows with the names
            // trimmed. They are compared after sorting, so the stored order does not matter.
            Assert.Equal(200, (int)Json(Send(HttpMethod.Post, "BookingRoom/SaveAreaSpaceConfiguration", room, new { AreaId = room.Area.Id, configurationChanges = changes }))["Status"]);
            using (var db = new RetailCamControlPanelContext())
            {
                AreaSpaceConfigurations configuration = db.AreaSpaceConfigurations.Single(c => c.AreaId == room.Area.Id);
                Assert.True(configuration.ShowDateTime);
                Assert.Equal("dark", configuration.Theme);
                Assert.Equal(new[] { "coffee", "tv" }, db.AreaSpaceAmenities.Where(a => a.AreaId == room.Area.Id).Select(a => a.UniqueName).OrderBy(n => n).ToArray());
            }

            // The 403 comes back inside a successful HTTP answer, because Json would already fail
            // on a non-success status.
            Assert.Equal(403, (int)Json(Send(HttpMethod.Post, "BookingRoom/SaveAreaSpaceConfiguration", room, new { AreaId = 1, configurationChanges = changes }))["Status"]);

            Assert.Equal(200, (int)Json(Send(HttpMethod.Post, "BookingRoom/DeleteAreaSpaceConfiguration", room, new { AreaId = room.Area.Id }))["Status"]);
            using (var db = new RetailCamControlPanelContext())
            {
                Assert.False(db.AreaSpaceConfigurations.Any(c => c.AreaId == room.Area.Id));
                Assert.False(db.AreaSpaceAmenities.Any(a => a.AreaId == room.Area.Id));
            }
        }

        [Fact]
        public void SaveEslAreaSpaceLink_LinksTheLabel_MovesItToAnotherRoom_AndRefusesAnUnknownLabel()
        {
            // Linking the label to Area and then to OtherArea should leave exactly one link, to
            // OtherArea. A label id that does not exist gives 400.
            using var room = new Room();
            Assert.Equal(200, (int)Json(Send(HttpMethod.Post, "BookingRoom/SaveEslAreaSpaceLink", room, new[] { new { AreaId = room.Area.Id, EslId = room.Label.Id } }))["Status"]);
            Assert.Equal(200, (int)Json(Send(HttpMethod.Post, "BookingRoom/SaveEslAreaSpaceLink", room, new[] { new { AreaId = room.OtherArea.Id, EslId = room.Label.Id } }))["Status"]);
            using (var db = new RetailCamControlPanelContext())
            {
                Assert.Equal(new[] { room.OtherArea.Id }, db.EslAreaSpaceLinks.Where(l => l.EslId == room.Label.Id).Select(l => l.AreaId).ToArray());
            }

            Assert.Equal(400, (int)Json(Send(HttpMethod.Post, "BookingRoom/SaveEslAreaSpaceLink", room, new[] { new { AreaId = room.Area.Id, EslId = Guid.NewGuid() } }))["Status"]);
        }

        [Fact]
        public void BookRoom_StoresTheBookingAndItsAirflowRuns_RefusesAnOverlap_AndTakesABookingThatOnlyTouches()
        {
            using var room = new Room();
            // Two days ahead at 10:00 Singapore time, which is 02:00 UTC.
            DateTime start = SingaporeNow().Date.AddDays(2).AddHours(10);
            JToken booked = Json(Send(HttpMethod.Post, "BookingRoom/BookRoom", room, RoomBooking(room, start, 60)));
            Assert.True((long)booked["BookingId"] > 0);
            BookingSchedules stored = room.Bookings().Single();
            // Checks that the program turned local time into UTC by taking off 8 hours.
            Assert.Equal(start.AddHours(-8), stored.BookingStartDateTimeUtc);
            Assert.True(HasRun("sync-booking-details", stored.Id));
            Assert.True(HasRun("check-booked-room-occupancy", stored.Id));

            // A booking from 10:30 to 11:30 overlaps the one from 10:00 to 11:00. It is answered
            // with BookingId 0 and nothing is stored.
            Assert.Equal(0, (long)Json(Send(HttpMethod.Post, "BookingRoom/BookRoom", room, RoomBooking(room, start.AddMinutes(30), 60)))["BookingId"]);
            Assert.Single(room.Bookings());

            // A booking from 11:00 to 11:30 starts exactly where the first one ends. It is
            // accepted, so touching bookings do not count as overlapping.
            Assert.True((long)Json(Send(HttpMethod.Post, "BookingRoom/BookRoom", room, RoomBooking(room, start.AddMinutes(60), 30)))["BookingId"] > 0);
            Assert.Equal(2, room.Bookings().Count);
        }

        [Fact]
        public void BookingRoom_BooksWithinOperatingHours_AndAnswersTheOverlapAsAnError()
        {
            using var room = new Room();
            // Tomorrow from 09:00 to 09:30 local time, inside the all-day operating hours.
            DateTime start = SingaporeNow().Date.AddDays(1).AddHours(9);
            JToken answer = Json(Send(HttpMethod.Post, "BookingRoom/BookingRoom", room, RoomBooking(room, start, 30)));
            Assert.Equal(200, (int)answer["Status"]);
            Assert.Equal("Review", answer["Data"]["BookingTitle"].ToString());
            Assert.Single(room.Bookings());

            // A booking from 09:15 to 09:45 overlaps. This endpoint reports it through a non-empty
            // Error field rather than a status code, and stores nothing.
            JToken overlap = Json(Send(HttpMethod.Post, "BookingRoom/BookingRoom", room, RoomBooking(room, start.AddMinutes(15), 30)));
            Assert.False(string.IsNullOrEmpty(overlap["Error"]?.ToString()));
            Assert.Single(room.Bookings());
        }

        [Fact]
        public void SaveBookingSchedule_MovesTheBookingAndRemakesItsRuns_RefusesAnOverlap_AndCancelDeletesTheRuns()
        {
            using var room = new Room();
            // Three days ahead at 02:00 UTC. The other booking starts at 05:00 UTC, which is 13:00
            // local, and both last 60 minutes.
            DateTime startUtc = DateTime.UtcNow.Date.AddDays(3).AddHours(2);
            BookingSchedules other = room.Booking(startUtc.AddHours(3), 60);
            BookingSchedules booking = room.Booking(startUtc, 60);
            // Each change is sent as a typed config entry against the booking's Guid. Values
            // travel as strings even when they are numbers.
            object Change(string name, string value) => new { BookingId = booking.Id, configurationChanges = new[] { new { DataType = "char", ConfigName = name, SelectedValue = value } } };

            // Changing the duration to 90 minutes should save it and start the sync and
            // availability runs for this booking again.
            JToken moved = Json(Send(HttpMethod.Post, "BookingRoom/SaveBookingSchedule", room, Change("BookingDuration", "90")));
            Assert.Equal(200, (int)moved["Status"]);
            Assert.Equal(90, room.Bookings().Single(b => b.Id == booking.Id).BookingDuration);
            Assert.True(HasRun("sync-booking-details", booking.Id));
            Assert.True(HasRun("check-room-availability", booking.Id));

            // The new start, 12:30 local, is written without an offset. With 90 minutes the
            // booking would run to 14:00 and cover the other booking's 13:00 to 14:00, so the
            // answer is 409 and the stored start stays the same.
            string overlapStart = other.BookingStartDateTime.AddMinutes(-30).ToString("yyyy-MM-ddTHH:mm:ss");
            Assert.Equal(409, (int)Json(Send(HttpMethod.Post, "BookingRoom/SaveBookingSchedule", room, Change("BookingStartDateTime", overlapStart)))["Status"]);
            Assert.Equal(booking.BookingStartDateTime, room.Bookings().Single(b => b.Id == booking.Id).BookingStartDateTime);

            // Setting status 2 cancels the booking, and no occupancy or availability run is
            // expected to remain for it.
            Assert.Equal(200, (int)Json(Send(HttpMethod.Post, "BookingRoom/SaveBookingSchedule", room, Change("BookingStatus", "2")))["Status"]);
            Assert.False(HasRun("check-booked-room-occupancy", booking.Id));
            Assert.False(HasRun("check-room-availability", booking.Id));

            // A booking Guid that is not in the database gives 404, even with no changes at all.
            Assert.Equal(404, (int)Json(Send(HttpMethod.Post, "BookingRoom/SaveBookingSchedule", room, new { BookingId = Guid.NewGuid(), configurationChanges = new object[0] }))["Status"]);
        }

        [Fact]
        public void OngoingAndUpcoming_SplitTheBookingsByNow_LeavingOutPastAndCancelledOnes()
        {
            using var room = new Room();
            // The first booking started 10 minutes ago and lasts 60, so it is ongoing. The second
            // starts in 2 hours, so it is upcoming. The third ran from 3 hours ago to 2 hours ago,
            // so it is past. The fourth starts in 4 hours but has status 2, so it is cancelled.
            // Only the first two should appear, one in each list.
            BookingSchedules ongoing = room.Booking(DateTime.UtcNow.AddMinutes(-10), 60);
            BookingSchedules upcoming = room.Booking(DateTime.UtcNow.AddHours(2), 30);
            room.Booking(DateTime.UtcNow.AddHours(-3), 60);
            room.Booking(DateTime.UtcNow.AddHours(4), 30, status: 2);

            JArray ongoingList = (JArray)Json(Send(HttpMethod.Get, "BookingRoom/GetOngoingBookingSchedules?AreaId=" + room.Area.Id, room));
            JArray upcomingList = (JArray)Json(Send(HttpMethod.Get, "BookingRoom/GetUpcomingBookingSchedules?AreaId=" + room.Area.Id, room));
            // BookingId in these answers is the schedule's Guid Id, not the numeric BookingId
            // field.
            Assert.Equal(new[] { ongoing.Id.ToString() }, ongoingList.Select(b => b["BookingId"].ToString()).ToArray());
            Assert.Equal("IN USE", ongoingList[0]["RoomBookingStatus"].ToString());
            Assert.Equal(new[] { upcoming.Id.ToString() }, upcomingList.Select(b => b["BookingId"].ToString()).ToArray());
        }

        [Fact]
        public void GetConfiguredSpaceBookingList_GivesTheRoomWithItsLabelAndBookings()
        {
            using var room = new Room();
            // The link is needed for EslSerial to be filled, and the booking in 5 hours is
            // expected first among the upcoming ones.
            room.Link();
            BookingSchedules upcoming = room.Booking(DateTime.UtcNow.AddHours(5), 30);
            JToken list = Json(Send(HttpMethod.Get, "BookingRoom/GetConfiguredSpaceBookingList?AreaId=" + room.Area.Id, room));
            // Single holds because only Area has a space configuration.
            JToken space = ((JArray)list["ConfiguredSpaces"]).Single();
            Assert.Equal(room.Area.Id, (long)space["AreaId"]);
            Assert.Equal(room.Label.Serial, space["EslSerial"].ToString());
            Assert.Equal(upcoming.Id.ToString(), space["UpcomingBookings"][0]["BookingId"].ToString());
        }

        [Fact]
        public void DeleteRoomBooking_DeletesTheBookingAndItsAirflowRuns_AndAnswersFalseForAnUnknownOne()
        {
            using var room = new Room();
            Json(Send(HttpMethod.Post, "BookingRoom/BookRoom", room, RoomBooking(room, SingaporeNow().Date.AddDays(2).AddHours(14), 30)));
            BookingSchedules booking = room.Bookings().Single();
            Assert.True(HasRun("check-booked-room-occupancy", booking.Id));

            // The answer body is a bare JSON boolean. True means the booking row and its Airflow
            // runs are gone; false means the id was unknown.
            Assert.True((bool)Json(Send(HttpMethod.Post, "BookingRoom/DeleteRoomBooking?BookingScheduleId=" + booking.Id, room)));
            Assert.Empty(room.Bookings());
            Assert.False(HasRun("sync-booking-details", booking.Id));
            Assert.False(HasRun("check-booked-room-occupancy", booking.Id));

            Assert.False((bool)Json(Send(HttpMethod.Post, "BookingRoom/DeleteRoomBooking?BookingScheduleId=" + Guid.NewGuid(), room)));
        }

        [Fact]
        public void GetRoom_GivesTheRoomItsBranchAndBookedTimes_ForOneRoomWithItsQrText()
        {
            using var room = new Room();
            // Tomorrow at 00:00 UTC for an hour, which gives one booked time for the room.
            room.Booking(DateTime.UtcNow.Date.AddDays(1), 60);
            // A POST with the room id in the query string. The answer should list only this room
            // and its branch, and its QR text should contain the room name.
            JToken available = Json(Send(HttpMethod.Post, "BookingRoom/GetRoom?getSpecificRoomId=" + room.Area.Id, room));
            Assert.Equal(room.Area.Id, (long)available["Allffarea"].Single()["Id"]);
            Assert.Equal(room.Branch.Id, (long)available["AllBranches"].Single()["Id"]);
            Assert.Single(available["BookedRoom"].Single()["BookedDateTime"]);
            Assert.Contains(room.Area.Name, available["QrDetails"].ToString());
        }

        [Fact]
        public void CreateLocation_CreatesANewName_AndFailsForOneThatExists()
        {
            using var room = new Room();
            // This endpoint answers in plain text, not JSON. A new name returns something other
            // than "Failed", and the new row is removed later by Dispose through CompanyId.
            string id = Send(HttpMethod.Post, "BookingRoom/CreateLocation", room, new { CompanyId = room.CompanyId, Name = "Annex " + room.CompanyId }).Content.ReadAsStringAsync().Result;
            Assert.NotEqual("Failed", id);
            using (var db = new RetailCamControlPanelContext())
            {
                Assert.True(db.Locations.Any(l => l.CompanyId == room.CompanyId && l.Name == "Annex " + room.CompanyId));
            }
            // The fixture's own location name already exists for this company, so creating it
            // again gives "Failed".
            Assert.Equal("Failed", Send(HttpMethod.Post, "BookingRoom/CreateLocation", room, new { CompanyId = room.CompanyId, Name = room.Location.Name }).Content.ReadAsStringAsync().Result);
        }

        [Fact]
        public void RoomBookingDetails_ByAreaAndById_GiveTheBookingWithItsLabelSerial()
        {
            using var room = new Room();
            room.Link();
            BookingSchedules booking = room.Booking(DateTime.UtcNow.Date.AddDays(1).AddHours(1), 45);

            // Asserted as the code stands: the by-area answer carries the label's CounterSerial as
            // EslSerial, while the by-id answer below carries Serial.
            JToken byArea = ((JArray)Json(Send(HttpMethod.Get, "BookingRoom/GetRoomBookingDetailByAreaId?areaId=" + room.Area.Id, room))).Single();
            Assert.Equal(booking.Id.ToString(), byArea["BookingId"].ToString());
            Assert.Equal(room.Label.CounterSerial, byArea["EslSerial"].ToString());

            // With IsOccupied=true the status is "IN USE" even though the booking starts tomorrow.
            // The end time is the UTC start plus the 45 minutes.
            JToken byId = Json(Send(HttpMethod.Get, "BookingRoom/GetRoomBookingDetails?IsOccupied=true&BookingScheduleId=" + booking.Id, room));
            Assert.Equal("IN USE", byId["RoomBookingStatus"].ToString());
            Assert.Equal(room.Label.Serial, byId["EslSerial"].ToString());
            Assert.Equal(booking.BookingStartDateTimeUtc.AddMinutes(45), (DateTime)byId["ScheduleEndDateTimeUTC"]);
        }

        [Fact]
        public void BookRoomConfigModule_BooksTheRoomByItsCode_AndPushesItsLabelImage()
        {
            using var room = new Room();
            room.Link();
            DateTime start = DateTime.UtcNow.Date.AddDays(1).AddHours(3);
            // Sent through program.Client without an AToken header. The room is named by its
            // AreaCode, and the duration comes from EndTime minus StartTime, which is 45 minutes
            // here.
            var request = new HttpRequestMessage(HttpMethod.Post, "BookingRoom/BookRoomConfigModule")
            {
                Content = new StringContent(JsonConvert.SerializeObject(new { Subject = "Sync", UserName = "Ann", AreaName = room.Area.AreaCode, StartTime = start, EndTime = start.AddMinutes(45) }), Encoding.UTF8, "application/json")
            };
            Assert.Equal(200, (int)Json(program.Client.SendAsync(request).Result)["Status"]);
            Assert.Equal(45, room.Bookings().Single().BookingDuration);
            // The label host files the last push under the counter serial and the tag serial, and
            // it should hold an UpdateImage command.
            JToken pushed = Json(HostsClient.GetAsync($"esl/{room.Label.CounterSerial}/tags/{room.Label.Serial}").Result);
            Assert.Equal("UpdateImage", pushed["Command"].ToString());
        }

        [Fact]
        public void DrawAndGetImageByteString_DrawTheLabelInBlackAndRed_AtItsModelsSize()
        {
            using var room = new Room();
            var payload = new { EslSerial = room.Label.Serial, DrawingEslImagePayload = new { BookingDetails = new { Status = "BOOKED", AreaName = "Board room" }, QrDetails = "room-1" } };
            // The drawn PNG comes back as Base64 and must match the 296 by 128 size that this
            // template's label model is expected to give.
            string png = Json(Send(HttpMethod.Post, "ElectronicShelfLabel/DrawEslBitmapImage", room, payload))["Data"].ToString();
            using (var bitmap = new Bitmap(new MemoryStream(Convert.FromBase64String(png))))
            {
                Assert.Equal(new Size(296, 128), bitmap.Size);
            }

            string bytes = Json(Send(HttpMethod.Post, "ElectronicShelfLabel/GetImageByteString", room, new { payload.EslSerial, TemplateId = room.Template.Id.ToString(), payload.DrawingEslImagePayload }))["Data"].ToString();
            // 37 is the width of 296 pixels divided by 8, and 128 is the height. The test then
            // takes the two equal halves of the string as the black and red planes and expects
            // each to contain ink.
            Assert.Equal(37 * 128 * 2 * 2, bytes.Length);
            string blackPlane = bytes.Substring(0, bytes.Length / 2), redPlane = bytes.Substring(bytes.Length / 2);
            Assert.Contains(blackPlane, c => c != '0');
            Assert.Contains(redPlane, c => c != '0');

            // A serial that no label has leads to no template, and the answer is 400.
            JToken noTemplate = Json(Send(HttpMethod.Post, "ElectronicShelfLabel/DrawEslBitmapImage", room, new { EslSerial = "NO" + room.Label.Serial }));
            Assert.Equal(400, (int)noTemplate["Status"]);
        }

        [Fact]
        public void PreviewEslTemplate_DrawsThePostedItems_AndRefusesAnUnknownTemplate()
        {
            using var room = new Room();
            // Only the AreaName item has Foreground 2, the red one. Newtonsoft writes compact JSON
            // without spaces, so this exact text matches. After the swap, no pure red pixel should
            // appear, which shows the preview draws the posted items rather than the stored
            // template.
            string json = TemplateJson.Replace("\"Foreground\":2", "\"Foreground\":3");
            string png = Json(Send(HttpMethod.Post, "ElectronicShelfLabel/PreviewEslTemplate", room, new { TemplateId = room.Template.Id.ToString(), TemplateJsonObject = json }))["Data"].ToString();
            using (var bitmap = new Bitmap(new MemoryStream(Convert.FromBase64String(png))))
            {
                Assert.Equal(296, bitmap.Width);
                bool anyRed = false;
                for (int x = 0; x < bitmap.Width; x++) for (int y = 0; y < bitmap.Height; y++) anyRed |= bitmap.GetPixel(x, y).ToArgb() == Color.Red.ToArgb();
                Assert.False(anyRed);
            }
            // Template id "0" matches no template and gives 400.
            Assert.Equal(400, (int)Json(Send(HttpMethod.Post, "ElectronicShelfLabel/PreviewEslTemplate", room, new { TemplateId = "0" }))["Status"]);
        }

        [Fact]
        public void SyncEslBitmapImage_PushesTheByteStringToTheLabelsCounter_AndLogsTheUser()
        {
            using var room = new Room();
            var drawing = new { EslSerial = room.Label.Serial, TemplateId = room.Template.Id.ToString(), DrawingEslImagePayload = new { BookingDetails = new { Status = "IN USE" } } };
            // The same drawing is turned both into a PNG and into a byte string. After sync, the
            // label host should hold exactly that byte string for the tag.
            string png = Json(Send(HttpMethod.Post, "ElectronicShelfLabel/DrawEslBitmapImage", room, drawing))["Data"].ToString();
            string bytes = Json(Send(HttpMethod.Post, "ElectronicShelfLabel/GetImageByteString", room, drawing))["Data"].ToString();
            var sync = new[] { new { FfcSerial = room.Label.CounterSerial, EslSerial = room.Label.Serial, BitmapPayload = png } };

            Assert.Equal(200, (int)Json(Send(HttpMethod.Post, "ElectronicShelfLabel/SyncEslBitmapImage", room, sync))["Status"]);
            Assert.Equal(bytes, Json(HostsClient.GetAsync($"esl/{room.Label.CounterSerial}/tags/{room.Label.Serial}").Result)["TagByteString"].ToString());
            Assert.Equal(200, (int)Json(Send(HttpMethod.Post, "ElectronicShelfLabel/SyncEslBitmapImageModule", room, sync))["Status"]);
            using (var db = new RetailCamControlPanelContext())
            {
                // The two sync calls are expected to leave two log rows for the label: one with
                // user id 0 and one with the token's user. They are sorted, so which call writes
                // which is not asserted.
                Assert.Equal(new[] { 0L, room.User.Id }, db.EslactionLogs.Where(l => l.EslSerial == room.Label.Serial).Select(l => l.UserId).OrderBy(u => u).ToArray());
            }

            // A payload that is not Base64 image data gives 400 from the module variant.
            var bad = new[] { new { FfcSerial = room.Label.CounterSerial, EslSerial = room.Label.Serial, BitmapPayload = "not an image" } };
            Assert.Equal(400, (int)Json(Send(HttpMethod.Post, "ElectronicShelfLabel/SyncEslBitmapImageModule", room, bad))["Status"]);
        }

        [Fact]
        public void GetUsageType_GivesTheTemplatesUsage_AndAnswers400ForAnUnknownTemplate()
        {
            using var room = new Room();
            // The template was saved with UsageType 2, and this test expects that value to be
            // named "RoomBooking".
            JToken usage = Json(Send(HttpMethod.Get, "ElectronicShelfLabel/GetUsageType?templateId=" + room.Template.Id, room))["Data"];
            Assert.Equal("RoomBooking", usage["UsageTypeName"].ToString());
            Assert.Equal(400, (int)Json(Send(HttpMethod.Get, "ElectronicShelfLabel/GetUsageType?templateId=0", room))["Status"]);
        }
    }
}
