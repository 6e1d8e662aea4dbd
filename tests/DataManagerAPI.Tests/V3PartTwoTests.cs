/*
 * Drives the v3 endpoints end to end over HTTP and checks their effects both in the responses and
 * directly in the databases and message files those endpoints write. Every test draws a fresh id
 * from NewCompanyId, sends requests through Send, asserts success with Ok or reads a refusal's
 * text with Read, and removes what it wrote in a finally block, so a failed assertion leaves no
 * rows behind. Where an endpoint does not return the key of what it created, the test looks the
 * key up through RetailCamControlPanelContext by the test's own company id. Counting rows are
 * written straight into the pulsar database, and the patches that result are read back from a
 * JSON-lines file by PatchingMessages. All tests share the Program collection's fixture, so xUnit
 * runs them one after another against a single running program.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using DataManagerAPI.Databases.RetailCamControlPanel;
using DataManagerAPI.ViewModels;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace DataManagerAPI.Tests
{
    /// <summary>
    /// The v3 API, part 2, through the running program (api/v3/…): buses, the planner's schedules, staff, dashboards,
    /// data patching and preparation (Presto stand-in on :8901, Pulsar producer stand-in), report schedules and the
    /// library tests. Each test writes rows of a company id of its own and removes them again.
    /// </summary>
    [Collection("Program")]
    public class V3PartTwoTests
    {
        /// <summary>
        /// Connection string used only by InsertCountingData and DeleteCountingData, which write
        /// and remove hourly counting rows directly so that the patch endpoints have rows to count.
        /// </summary>
        private const string PulsarDb = "Server=127.0.0.1;Uid=dbuser;Pwd=DataManager-Sample-1;Database=pulsar";
        /// <summary>
        /// Shared fixture of the "Program" collection; its Client carries every request that Send
        /// makes, and its Authorized() client is used where an endpoint needs credentials.
        /// </summary>
        private readonly ProgramFixture program;

        /// <summary>
        /// xUnit builds a new instance for each test, so this constructor runs before every test in
        /// the class.
        /// </summary>
        public V3PartTwoTests(ProgramFixture program)
        {
            this.program = program;
            // The Presto client names the session's user after USER (or USERNAME), as a login shell sets it.
            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("USER")) && string.IsNullOrEmpty(Environment.GetEnvironmentVariable("USERNAME")))
            {
                // Only set when both variables are empty, and it changes the whole test process's
                // environment, not just this test's.
                Environment.SetEnvironmentVariable("USER", Environment.UserName);
            }
        }

        /// <summary>
        /// Next(90000000) yields 0 to 89,999,999, so ids lie between 900,000,000 and 989,999,999;
        /// for example, a draw of 12,345 gives 900,012,345. A separate id per test lets each
        /// cleanup delete by CompanyId without touching rows written by other tests.
        /// </summary>
        private static long NewCompanyId()
        {
            return 900000000L + Random.Shared.Next(90000000);
        }

        /// <summary>
        /// The route is appended to "api/v3/", so callers pass only the part after it, including
        /// any query string. The response is returned whatever its status, which lets tests assert
        /// refusals themselves.
        /// </summary>
        private HttpResponseMessage Send(HttpMethod method, string route, object body = null)
        {
            // The address is relative, so the fixture client's base address supplies the host.
            var request = new HttpRequestMessage(method, "api/v3/" + route);
            // Without a body, the request carries no content at all; DELETEs that key by path rely
            // on this.
            if (body != null)
            {
                request.Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
            }
            // Blocks on the async send so that the test methods can stay synchronous.
            return program.Client.SendAsync(request).GetAwaiter().GetResult();
        }

        private static string Read(HttpResponseMessage response)
        {
            return response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
        }

        /// <summary>
        /// Fails the test unless the status is 200, with a message such as "400: Bus route not
        /// found" showing the numeric code and the body. Otherwise it returns the body so callers
        /// can parse a returned id from it.
        /// </summary>
        private static string Ok(HttpResponseMessage response)
        {
            string content = Read(response);
            Assert.True(response.StatusCode == HttpStatusCode.OK, $"{(int)response.StatusCode}: {content}");
            return content;
        }

        /// <summary>
        /// Opens its own context, materializes the query with ToList, removes the rows and saves.
        /// An empty query just saves nothing, so a cleanup is harmless when the test never wrote
        /// those rows.
        /// </summary>
        private static void Remove<T>(Func<RetailCamControlPanelContext, IQueryable<T>> rows) where T : class
        {
            using var db = new RetailCamControlPanelContext();
            db.RemoveRange(rows(db).ToList());
            db.SaveChanges();
        }

        [Fact]
        public void Bus_StationsRoutesTripsAndLinks_AreWrittenUpdatedAndDeleted()
        {
            long companyId = NewCompanyId();
            try
            {
                // POST Bus answers with the new id as a bare number, which is why the body goes
                // straight into long.Parse.
                long busId = long.Parse(Ok(Send(HttpMethod.Post, "Bus", new { CompanyId = companyId, BusCode = "BUS" + companyId, BusName = "Bus one", Timezone = "Asia/Singapore" })));
                Ok(Send(HttpMethod.Put, "Bus/" + busId, new { CompanyId = companyId, BusCode = "BUS" + companyId, BusName = "Bus renamed", Timezone = "Asia/Singapore" }));

                Ok(Send(HttpMethod.Post, "BusStation", new { CompanyId = companyId, Name = "Station" }));
                Ok(Send(HttpMethod.Post, "BusRoute", new { CompanyId = companyId, IsActive = true }));
                Guid stationId, routeId;
                // The station and route POSTs return no id, so the ids are read back by company
                // id; Single fails if either POST wrote no row or more than one row for this
                // company.
                using (var db = new RetailCamControlPanelContext())
                {
                    stationId = db.BusStations.Single(w => w.CompanyId == companyId).Id;
                    routeId = db.BusRoutes.Single(w => w.CompanyId == companyId).Id;
                }
                Ok(Send(HttpMethod.Put, "BusStation/" + stationId, new { CompanyId = companyId, Name = "Station renamed" }));
                Ok(Send(HttpMethod.Put, "BusRoute/" + routeId, new { CompanyId = companyId, IsActive = false }));

                // BusTrip answers with a JSON-quoted Guid, so the body is deserialized rather than
                // passed to Guid.Parse.
                Guid tripId = JsonConvert.DeserializeObject<Guid>(Ok(Send(HttpMethod.Post, "BusTrip", new { BusRouteId = routeId, Date = "2024-03-01T00:00:00", IsActive = true })));
                Ok(Send(HttpMethod.Put, "BusTrip/" + tripId, new { BusRouteId = routeId, Date = "2024-03-02T00:00:00", IsActive = true }));
                Ok(Send(HttpMethod.Post, "BusTripLink", new { BusTripId = tripId, Serial = "SER" + companyId, Date = "2024-03-02T00:00:00" }));
                Guid linkId;
                using (var db = new RetailCamControlPanelContext())
                {
                    // A bus is stored as a row of Ffbranches, and its BusName lands in BranchName.
                    Assert.Equal("Bus renamed", db.Ffbranches.Single(w => w.Id == busId).BranchName);
                    Assert.Equal("Station renamed", db.BusStations.Single(w => w.Id == stationId).Name);
                    Assert.False(db.BusRoutes.Single(w => w.Id == routeId).IsActive);
                    Assert.Equal(new DateTime(2024, 3, 2), db.BusTrips.Single(w => w.Id == tripId).Date);
                    linkId = db.BusBusTripLink.Single(w => w.BusTripId == tripId).Id;
                }
                Ok(Send(HttpMethod.Put, "BusTripLink/" + linkId, new { BusTripId = tripId, Serial = "SER2" + companyId, Date = "2024-03-02T00:00:00" }));
                // Deletes run child first: link, trip, station, route, bus.
                Ok(Send(HttpMethod.Delete, "BusTripLink/" + linkId));
                Ok(Send(HttpMethod.Delete, "BusTrip/" + tripId));
                Ok(Send(HttpMethod.Delete, "BusStation/" + stationId));
                Ok(Send(HttpMethod.Delete, "BusRoute/" + routeId));
                Ok(Send(HttpMethod.Delete, "Bus/" + busId));
                using (var db = new RetailCamControlPanelContext())
                {
                    // Links and stations are removed outright, while trips and routes are only
                    // flagged with IsDeleted = 1 and the bus with IsDeleted true. Those flagged
                    // rows stay in place, which is why the finally block has to remove them.
                    Assert.False(db.BusBusTripLink.Any(w => w.Id == linkId));
                    Assert.False(db.BusStations.Any(w => w.Id == stationId));
                    Assert.Equal(1, db.BusTrips.Single(w => w.Id == tripId).IsDeleted);
                    Assert.Equal(1, db.BusRoutes.Single(w => w.Id == routeId).IsDeleted);
                    Assert.True(db.Ffbranches.Single(w => w.Id == busId).IsDeleted);
                }
                // A deleted route takes no new trips, and a deleted bus is not found again.
                var refused = Send(HttpMethod.Post, "BusTrip", new { BusRouteId = routeId, Date = "2024-03-03T00:00:00", IsActive = true });
                // The route row still exists but is flagged, so the POST is refused with the text
                // "Bus route not found".
                Assert.Equal(HttpStatusCode.BadRequest, refused.StatusCode);
                Assert.Equal("Bus route not found", Read(refused));
                // Deleting the flagged bus a second time gives 400, not 200.
                Assert.Equal(HttpStatusCode.BadRequest, Send(HttpMethod.Delete, "Bus/" + busId).StatusCode);
            }
            finally
            {
                // Runs whether or not the test passed. Trips have no CompanyId, so they are
                // reached through their route ids, and links through trip ids. The ids are
                // gathered before any removal, then everything is saved at once.
                using var db = new RetailCamControlPanelContext();
                // ToList turns the ids into an in-memory list, so the Contains on the next lines
                // becomes a list lookup inside the query.
                var routeIds = db.BusRoutes.Where(w => w.CompanyId == companyId).Select(s => s.Id).ToList();
                var tripIds = db.BusTrips.Where(w => routeIds.Contains(w.BusRouteId)).Select(s => s.Id).ToList();
                db.RemoveRange(db.BusBusTripLink.Where(w => tripIds.Contains(w.BusTripId)));
                db.RemoveRange(db.BusTrips.Where(w => tripIds.Contains(w.Id)));
                db.RemoveRange(db.BusRoutes.Where(w => w.CompanyId == companyId));
                db.RemoveRange(db.BusStations.Where(w => w.CompanyId == companyId));
                db.RemoveRange(db.Ffbranches.Where(w => w.CompanyId == companyId));
                db.SaveChanges();
            }
        }

        [Fact]
        public void Planner_SchedulesOfEachType_AreUpsertedListedAndDeleted()
        {
            long companyId = NewCompanyId();
            try
            {
                // One shift body, with a break and a wage, posted unchanged to each of the three
                // schedule types.
                var shift = new { CompanyId = companyId, SiteId = 7, StaffId = companyId, StartTime = "2024-05-01T09:00:00", EndTime = "2024-05-01T17:00:00", BreakStartTime = "2024-05-01T12:00:00", BreakEndTime = "2024-05-01T13:00:00", Wage = 12.5 };
                foreach (string type in new[] { "ActualStaffSchedule", "ModifySchedule", "SuggestedSchedule" })
                {
                    Ok(Send(HttpMethod.Post, type, shift));
                }
                // Lists the company's actual schedules at site 7 without a date range;
                // Assert.Single on the next line both checks the count and returns the row whose
                // Id is used later.
                var actual = JArray.Parse(Ok(Send(HttpMethod.Get, $"{companyId}/SiteActualStaffScheduleList/7")));
                long actualId = (long)Assert.Single(actual)["Id"];
                Assert.Equal(12.5, (double)actual[0]["Wage"]);
                // Each of the other two types also holds exactly one row, so a POST to one type
                // does not add rows to the others.
                Assert.Single(JArray.Parse(Ok(Send(HttpMethod.Get, $"{companyId}/SiteModifyScheduleList/7"))));
                Assert.Single(JArray.Parse(Ok(Send(HttpMethod.Get, $"{companyId}/SiteSuggestedScheduleListByDate/7?startTime=2024-05-01T00:00:00&endTime=2024-05-02T00:00:00"))));
                Assert.Single(JArray.Parse(Ok(Send(HttpMethod.Get, $"StaffModifyScheduleByDate/{companyId}?startTime=2024-05-01T00:00:00&endTime=2024-05-02T00:00:00"))));

                // An upsert with the Id moves the shift; only the type's own rows are touched.
                Ok(Send(HttpMethod.Post, "ActualStaffSchedule", new { Id = actualId, CompanyId = companyId, SiteId = 7, StaffId = companyId, StartTime = "2024-05-02T09:00:00", EndTime = "2024-05-02T17:00:00", Wage = 13.0 }));
                // The Id belongs to an actual schedule, so the ModifySchedule upsert is refused
                // instead of taking over or creating that row.
                Assert.Equal(HttpStatusCode.BadRequest, Send(HttpMethod.Post, "ModifySchedule", new { Id = actualId, CompanyId = companyId, SiteId = 7, StaffId = companyId, StartTime = "2024-05-02T09:00:00", EndTime = "2024-05-02T17:00:00" }).StatusCode);
                // The moved shift is found in the next day's range under the same Id, so the
                // earlier upsert updated the row rather than inserting a new one.
                var moved = JArray.Parse(Ok(Send(HttpMethod.Get, $"StaffActualScheduleByDate/{companyId}?startTime=2024-05-02T00:00:00&endTime=2024-05-03T00:00:00")));
                Assert.Equal(actualId, (long)Assert.Single(moved)["Id"]);

                Ok(Send(HttpMethod.Delete, "ActualStaffSchedule/" + actualId));
                // A month-long range now comes back empty, so the DELETE removed the row rather
                // than flagging it in a way the list still shows.
                Assert.Empty(JArray.Parse(Ok(Send(HttpMethod.Get, $"{companyId}/SiteActualStaffScheduleListByDate/7?startTime=2024-05-01T00:00:00&endTime=2024-06-01T00:00:00"))));
                long suggestedId = (long)JArray.Parse(Ok(Send(HttpMethod.Get, $"StaffSuggestedScheduleByDate/{companyId}?startTime=2024-05-01T00:00:00&endTime=2024-05-02T00:00:00")))[0]["Id"];
                Ok(Send(HttpMethod.Delete, "SuggestedSchedule/" + suggestedId));
                // A second delete of the same id gives 400, so deleting twice is refused.
                Assert.Equal(HttpStatusCode.BadRequest, Send(HttpMethod.Delete, "SuggestedSchedule/" + suggestedId).StatusCode);
            }
            finally
            {
                // One removal covers all three schedule types, since they are all read and cleaned
                // up through StaffSchedules.
                Remove(db => db.StaffSchedules.Where(w => w.CompanyId == companyId));
            }
        }

        [Fact]
        public void Planner_SchedulesByDate_AreTheShiftsThatOverlapTheRange()
        {
            long companyId = NewCompanyId();
            try
            {
                // 06-08 ends where the range starts, 08-10 and 11-13 overlap it, 12-14 starts where it ends.
                foreach (var (start, end) in new[] { (6, 8), (8, 10), (11, 13), (12, 14) })
                {
                    // {start:00} pads the hour to two digits, so 6 becomes "06" and the time
                    // parses.
                    Ok(Send(HttpMethod.Post, "ActualStaffSchedule", new { CompanyId = companyId, SiteId = 3, StaffId = companyId, StartTime = $"2024-06-01T{start:00}:00:00", EndTime = $"2024-06-01T{end:00}:00:00" }));
                }
                // The shifts returned are those with start < range end and end > range start. For
                // the range 08 to 12: the 06–08 shift has end 08, which is not greater than 08, so
                // it is left out; the 12–14 shift has start 12, which is not less than 12, so it
                // is left out too.
                var byStaff = JArray.Parse(Ok(Send(HttpMethod.Get, $"StaffActualScheduleByDate/{companyId}?startTime=2024-06-01T08:00:00&endTime=2024-06-01T12:00:00")));
                // The sequence comparison also checks order, so the shifts must come back in
                // ascending start time. ToString("s") gives the sortable form without a zone.
                Assert.Equal(new[] { "2024-06-01T08:00:00", "2024-06-01T11:00:00" }, byStaff.Select(s => ((DateTime)s["StartTime"]).ToString("s")));
                var bySite = JArray.Parse(Ok(Send(HttpMethod.Get, $"{companyId}/SiteActualStaffScheduleListByDate/3?startTime=2024-06-01T08:00:00&endTime=2024-06-01T12:00:00")));
                Assert.Equal(2, bySite.Count);
                // The site list without dates returns all four shifts, so only the ByDate routes
                // filter by overlap.
                Assert.Equal(4, JArray.Parse(Ok(Send(HttpMethod.Get, $"{companyId}/SiteActualStaffScheduleList/3"))).Count);
                // A range whose start is after its end is refused, not answered with an empty
                // list.
                var reversed = Send(HttpMethod.Get, $"StaffActualScheduleByDate/{companyId}?startTime=2024-06-01T12:00:00&endTime=2024-06-01T08:00:00");
                Assert.Equal(HttpStatusCode.BadRequest, reversed.StatusCode);
            }
            finally
            {
                Remove(db => db.StaffSchedules.Where(w => w.CompanyId == companyId));
            }
        }

        [Fact]
        public void Staff_StaffAndTheirShiftPreferencesWagesAndLinks_AreUpsertedReadAndDeleted()
        {
            long companyId = NewCompanyId();
            try
            {
                Ok(Send(HttpMethod.Post, "Staff", new { CompanyId = companyId, FirstName = "Ann", LastName = "Lee", EmployeeId = "E1" }));
                // Same company and EmployeeId "E1" as the first POST, so this one updates that
                // staff member. The count of two on the following lines confirms no duplicate was
                // added.
                Ok(Send(HttpMethod.Post, "Staff", new { CompanyId = companyId, FirstName = "Anne", LastName = "Lee", EmployeeId = "E1" }));
                Ok(Send(HttpMethod.Post, "Staff", new { CompanyId = companyId, FirstName = "Bob", EmployeeId = "E2" }));
                long annId;
                using (var db = new RetailCamControlPanelContext())
                {
                    annId = db.Staffs.Single(w => w.CompanyId == companyId && w.EmployeeId == "E1").Id;
                    Assert.Equal(2, db.Staffs.Count(w => w.CompanyId == companyId));
                }
                // Reading by id returns the second POST's first name, so the upsert overwrote the
                // field.
                Assert.Equal("Anne", (string)JObject.Parse(Ok(Send(HttpMethod.Get, "Staff/" + annId)))["FirstName"]);

                // These bodies are sent again with DELETE, so deletion matches on the same key
                // fields that were written. The casing of GranularityId versus GranularityID is
                // kept exactly as each endpoint receives it.
                var preference = new { CompanyId = companyId, GranularityType = 3, GranularityId = "7", StartTime = "2024-01-01T09:00:00", EndTime = "2024-01-01T17:00:00", ShiftID = "S1" };
                var wage = new { CompanyId = companyId, GranularityType = 3, GranularityID = "7", SolutionId = 1, Wage = 11.5f, WageType = 1, ShiftID = "S1" };
                var link = new { CompanyId = companyId, GranularityType = 3, GranularityID = "7", StaffEmployeeId = "E1" };
                Ok(Send(HttpMethod.Post, "ShiftPreference", preference));
                Ok(Send(HttpMethod.Post, "ShiftWage", wage));
                // Same keys as the previous wage with a different Wage, so the row is replaced:
                // one row remains, holding 12.5.
                Ok(Send(HttpMethod.Post, "ShiftWage", new { CompanyId = companyId, GranularityType = 3, GranularityID = "7", SolutionId = 1, Wage = 12.5f, WageType = 1, ShiftID = "S1" }));
                Ok(Send(HttpMethod.Post, "StaffRelationLink", link));
                using (var db = new RetailCamControlPanelContext())
                {
                    Assert.Single(db.ShiftPreferences.Where(w => w.CompanyId == companyId));
                    Assert.Equal(12.5, db.ShiftWages.Single(w => w.CompanyId == companyId).Wage);
                    Assert.Single(db.StaffRelationLinks.Where(w => w.CompanyId == companyId));
                }
                Ok(Send(HttpMethod.Delete, "ShiftPreference", preference));
                Ok(Send(HttpMethod.Delete, "ShiftWage", wage));
                Ok(Send(HttpMethod.Delete, "StaffRelationLink", link));
                // Staff can be deleted by a body naming company and employee id, or by path id as
                // on the next line.
                Ok(Send(HttpMethod.Delete, "Staff", new { CompanyId = companyId, EmployeeId = "E2" }));
                Ok(Send(HttpMethod.Delete, "Staff/" + annId));
                using (var db = new RetailCamControlPanelContext())
                {
                    Assert.False(db.Staffs.Any(w => w.CompanyId == companyId));
                    Assert.False(db.ShiftPreferences.Any(w => w.CompanyId == companyId));
                    Assert.False(db.ShiftWages.Any(w => w.CompanyId == companyId));
                    Assert.False(db.StaffRelationLinks.Any(w => w.CompanyId == companyId));
                }
                // Once deleted, the staff member's id gives 400 rather than an empty body.
                Assert.Equal(HttpStatusCode.BadRequest, Send(HttpMethod.Get, "Staff/" + annId).StatusCode);
            }
            finally
            {
                Remove(db => db.Staffs.Where(w => w.CompanyId == companyId));
                Remove(db => db.ShiftPreferences.Where(w => w.CompanyId == companyId));
                Remove(db => db.ShiftWages.Where(w => w.CompanyId == companyId));
                Remove(db => db.StaffRelationLinks.Where(w => w.CompanyId == companyId));
            }
        }

        [Fact]
        public void Staff_AnUpsertTheValidatorRefuses_ReportsEveryFaultAndWritesNothing()
        {
            long companyId = NewCompanyId();
            try
            {
                // All failing fields are reported together, each followed by "\n", in the order
                // the validator checks them. A blank string and a null are both reported as
                // "cannot be blank".
                var staff = Send(HttpMethod.Post, "Staff", new { CompanyId = companyId, FirstName = "", EmployeeId = (string)null });
                Assert.Equal(HttpStatusCode.BadRequest, staff.StatusCode);
                Assert.Equal("FirstName cannot be blank\nEmployeeId cannot be blank\n", Read(staff));

                var wage = Send(HttpMethod.Post, "ShiftWage", new { CompanyId = companyId, GranularityType = 3, GranularityID = "7", SolutionId = 1, Wage = 0f, WageType = 0, ShiftID = "S1" });
                Assert.Equal(HttpStatusCode.BadRequest, wage.StatusCode);
                // Both zero values are reported in one response, with WageType listed before Wage.
                Assert.Equal("WageType cannot be 0\nWage cannot be 0\n", Read(wage));

                var preference = Send(HttpMethod.Post, "ShiftPreference", new { CompanyId = companyId, GranularityType = 3, GranularityId = "7", ShiftID = "S1" });
                // Leaving out the times counts as null, not as a default value.
                Assert.Equal("StartTime cannot be null\nEndTime cannot be null\n", Read(preference));

                var link = Send(HttpMethod.Post, "StaffRelationLink", new { CompanyId = 0, GranularityType = 3, GranularityID = "7", StaffEmployeeId = "" });
                // A zero CompanyId is checked along with the other fields, and its message comes
                // first.
                Assert.Equal("CompanyId cannot be 0\nStaffEmployeeId cannot be blank\n", Read(link));

                // A refused upsert writes nothing, not even the fields that passed validation.
                using var db = new RetailCamControlPanelContext();
                Assert.False(db.Staffs.Any(w => w.CompanyId == companyId));
                Assert.False(db.ShiftWages.Any(w => w.CompanyId == companyId));
                Assert.False(db.ShiftPreferences.Any(w => w.CompanyId == companyId));
            }
            finally
            {
                Remove(db => db.Staffs.Where(w => w.CompanyId == companyId));
            }
        }

        /// <summary>
        /// Builds the body that both CreateTemplate and SaveAsInstance accept; a fresh serverGuid
        /// is drawn on each call, and templateId 0 is passed when creating a template. Parameters
        /// is a JSON string, not an object.
        /// </summary>
        private static object Creation(long companyId, long templateId, string name, string content)
        {
            return new { serverGuid = Guid.NewGuid(), companyId, templateId, folderId = 4, parameters = "{\"site\":7}", name, content };
        }

        [Fact]
        public void Dashboard_TemplatesInstancesAndWidgets_AreSavedAndRead()
        {
            long companyId = NewCompanyId();
            try
            {
                // Like bus creation, CreateTemplate answers with the new id as a bare number.
                long templateId = long.Parse(Ok(Send(HttpMethod.Post, "Dashboard/CreateTemplate", Creation(companyId, 0, "Template", "{\"widgets\":[1]}"))));
                // SaveTemplate receives only content; SaveInstance further down receives only a
                // name.
                Ok(Send(HttpMethod.Post, $"Dashboards/{templateId}/SaveTemplate", new { content = "{\"widgets\":[1,2]}" }));
                long instanceId = long.Parse(Ok(Send(HttpMethod.Post, "Dashboards/SaveAsInstance", Creation(companyId, templateId, "Mine", "{\"widgets\":[3]}"))));
                Ok(Send(HttpMethod.Post, $"Dashboards/{instanceId}/SaveInstance", new { name = "Mine renamed" }));
                var instance = JObject.Parse(Ok(Send(HttpMethod.Get, $"Dashboards/{instanceId}/GetInstance")));
                Assert.Equal("Mine renamed", (string)instance["Name"]);
                // The instance keeps the content it was created with, so a save that sends only a
                // name leaves the other fields as they were. The instance's own content is used
                // here instead of the template's, because the content was not empty.
                Assert.Equal("{\"widgets\":[3]}", (string)instance["Content"]);
                Assert.Equal(templateId, (long)instance["TemplateId"]);

                string token = AreasApiTests.HexToken(new AccessToken { UserID = 1, CompanyID = companyId });
                // The company has both a template and an instance, yet a single entry comes back
                // and it is the instance. Note that this response uses a lower-case "id".
                var dashboards = JArray.Parse(Ok(Send(HttpMethod.Get, "Access/Dashboards?encryptedAccessToken=" + token)));
                Assert.Equal(instanceId, (long)Assert.Single(dashboards)["id"]);

                Ok(Send(HttpMethod.Post, "Dashboards/SaveAsWidget", new { CompanyId = companyId, Name = "Footfall", Configuration = "{}", WidgetType = 2, Parameters = "p" }));
                var widgets = JArray.Parse(Ok(Send(HttpMethod.Get, "GetCompanyWidgetList?companyId=" + companyId)));
                long widgetId = (long)Assert.Single(widgets)["Id"];
                // GetWidget refuses the plain client with 401, so the same request is repeated
                // through the fixture's authorized client.
                Assert.Equal(HttpStatusCode.Unauthorized, Send(HttpMethod.Get, $"Dashboards/{widgetId}/GetWidget").StatusCode);
                var widget = JObject.Parse(Read(program.Authorized().GetAsync($"api/v3/Dashboards/{widgetId}/GetWidget").GetAwaiter().GetResult()));
                Assert.Equal("Footfall", (string)widget["Name"]);
            }
            finally
            {
                Remove(db => db.Dashboards.Where(w => w.CompanyId == companyId));
                Remove(db => db.WidgetInstances.Where(w => w.CompanyId == companyId));
            }
        }

        [Fact]
        public void Dashboard_AnInstanceSavedFromATemplate_TakesItsContentAndOnlyFromTheCompanysTemplates()
        {
            long companyId = NewCompanyId();
            try
            {
                long templateId = long.Parse(Ok(Send(HttpMethod.Post, "Dashboard/CreateTemplate", Creation(companyId, 0, "Template", "{\"widgets\":[1]}"))));
                // With empty content, the instance takes the template's content, as the next line
                // shows.
                long instanceId = long.Parse(Ok(Send(HttpMethod.Post, "Dashboards/SaveAsInstance", Creation(companyId, templateId, "From template", ""))));
                Assert.Equal("{\"widgets\":[1]}", (string)JObject.Parse(Ok(Send(HttpMethod.Get, $"Dashboards/{instanceId}/GetInstance")))["Content"]);

                // Same template id under companyId + 1 is refused, so templates are looked up
                // within the requesting company only.
                var otherCompany = Send(HttpMethod.Post, "Dashboards/SaveAsInstance", Creation(companyId + 1, templateId, "Not mine", ""));
                Assert.Equal(HttpStatusCode.BadRequest, otherCompany.StatusCode);
                Assert.Equal("Template not found", Read(otherCompany));
                // An instance is not a template, and a template is not an instance.
                Assert.Equal(HttpStatusCode.BadRequest, Send(HttpMethod.Post, "Dashboards/SaveAsInstance", Creation(companyId, instanceId, "From instance", "")).StatusCode);
                Assert.Equal(HttpStatusCode.BadRequest, Send(HttpMethod.Get, $"Dashboards/{templateId}/GetInstance").StatusCode);
                // A field left out is a required one: the creation is refused before it reaches the manager.
                Assert.Equal(HttpStatusCode.BadRequest, Send(HttpMethod.Post, "Dashboards/SaveAsInstance", new { companyId, templateId, name = "No content" }).StatusCode);
            }
            finally
            {
                // Also removes rows under companyId + 1, should the refused creation have written
                // any.
                Remove(db => db.Dashboards.Where(w => w.CompanyId == companyId || w.CompanyId == companyId + 1));
            }
        }

        /// <summary>
        /// Inserts one row per hour of a fixed day, at hours 0 to rows - 1, all with area 1, serial
        /// SER1 and FC01 = 5. rows must be at most 24, because the DateTime constructor throws for
        /// an hour above 23.
        /// </summary>
        private static void InsertCountingData(long companyId, long siteId, int rows)
        {
            using var connection = new MySqlConnection(PulsarDb);
            connection.Open();
            for (int i = 0; i < rows; i++)
            {
                // The table name is quoted with backticks because it contains hyphens; values are
                // passed as parameters.
                using var command = new MySqlCommand("INSERT INTO `site-area-1h-counting-data` (`__time`, CompanyId, BranchId, AreaId, Serial, FC01) VALUES (@time, @company, @site, 1, 'SER1', 5)", connection);
                command.Parameters.AddWithValue("@time", new DateTime(2024, 1, 1, i, 0, 0));
                command.Parameters.AddWithValue("@company", companyId);
                command.Parameters.AddWithValue("@site", siteId);
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Removes every counting row of the company, whatever its site, which covers tests whose
        /// site id equals the company id.
        /// </summary>
        private static void DeleteCountingData(long companyId)
        {
            using var connection = new MySqlConnection(PulsarDb);
            connection.Open();
            using var command = new MySqlCommand("DELETE FROM `site-area-1h-counting-data` WHERE CompanyId = @company", connection);
            command.Parameters.AddWithValue("@company", companyId);
            command.ExecuteNonQuery();
        }

        /// <summary>
        /// Each line of the file is an object whose "message" field is itself a JSON string, so it
        /// is parsed twice. A missing file yields an empty list rather than an exception. The
        /// filter compares GranularityTypeId as a string.
        /// </summary>
        private static List<JObject> PatchingMessages(string granularityTypeId)
        {
            string file = Path.Combine(Directory.GetCurrentDirectory(), "PulsarMessages", "data-patching.jsonl");
            return !File.Exists(file) ? new List<JObject>() : File.ReadLines(file)
                .Select(l => JObject.Parse((string)JObject.Parse(l)["message"]))
                .Where(m => (string)m["GranularityTypeId"] == granularityTypeId).ToList();
        }

        [Fact]
        public void DataManupulation_PatchData_CountsTheSitesDataThroughPrestoAndSendsThePatch()
        {
            long companyId = NewCompanyId();
            // The site id reuses the company id, so it is as distinct per test as the company id
            // and the message filter finds only this test's patch.
            long siteId = companyId;
            try
            {
                InsertCountingData(companyId, siteId, 3);
                Ok(Send(HttpMethod.Post, "DataManupulation/PatchData", new { dataType = 1, granularityType = 3, granularityTypeId = siteId.ToString(), triggerSource = 1, patchedByUserId = 5, payload = new { reason = "test" } }));
                // The file keeps messages from earlier tests, and only the unique id picks out
                // this one. This check must run before the company-level patch below, whose
                // granularityTypeId is the same string.
                JObject message = Assert.Single(PatchingMessages(siteId.ToString()));
                // Three rows were inserted, and the message reports that count: "3 rows to patch".
                Assert.Equal("3 rows to patch", (string)message["Message"]);
                Assert.Equal(5, (long)message["PatchedByUserId"]);

                // Counting by company reaches the same rows; a site without data, and a serial that is not plain, are refused.
                Ok(Send(HttpMethod.Post, "DataManupulation/PatchData", new { dataType = 1, granularityType = 2, granularityTypeId = companyId.ToString(), triggerSource = 0, patchedByUserId = 0, payload = new { } }));
                // Site id + 1 has no counting rows, so the patch is refused with a message naming
                // that site.
                var empty = Send(HttpMethod.Post, "DataManupulation/PatchData", new { dataType = 1, granularityType = 3, granularityTypeId = (siteId + 1).ToString(), triggerSource = 1, patchedByUserId = 5, payload = new { } });
                Assert.Equal(HttpStatusCode.BadRequest, empty.StatusCode);
                Assert.Equal($"No counting data to patch for Site {siteId + 1}", Read(empty));
                // Granularity type 5 takes a device serial, and a value with quotes and spaces is
                // refused with "Invalid device serial".
                var serial = Send(HttpMethod.Post, "DataManupulation/PatchData", new { dataType = 1, granularityType = 5, granularityTypeId = "x' OR '1'='1", triggerSource = 1, patchedByUserId = 5, payload = new { } });
                Assert.Equal("Invalid device serial", Read(serial));
            }
            finally
            {
                DeleteCountingData(companyId);
            }
        }

        [Fact]
        public void DataPreparation_APreparedJob_IsPatchedOnceEntityByEntity()
        {
            long companyId = NewCompanyId();
            string jobId = "job-" + companyId;
            try
            {
                InsertCountingData(companyId, companyId, 2);
                // Prepares a job for entity type 3 whose id is the company id, which is also the
                // site id used for the two counting rows.
                Ok(Send(HttpMethod.Post, "DataPreparation/PrepareData", new { JobId = jobId, Metric = "FC01", TimeGranularity = 60, Data = new[] { new { EntityType = 3, EntityTypeId = companyId, ScaledValues = new[] { new { Time = "2026-12-01T09:00:00", Value = 6.5 } } } } }));
                Ok(Send(HttpMethod.Post, "DataPreparation/PatchData/" + jobId));
                JObject message = Assert.Single(PatchingMessages(companyId.ToString()));
                // The count comes from the two inserted counting rows, not from the single scaled
                // value the job holds.
                Assert.Equal("2 rows to patch", (string)message["Message"]);
                // Detail is a JSON string holding the prepared job, so it is parsed again to reach
                // JobId and the scaled values.
                Assert.Equal(jobId, (string)JObject.Parse((string)message["Detail"])["JobId"]);
                Assert.Equal(6.5, (double)JObject.Parse((string)message["Detail"])["ScaledValues"][0]["Value"]);
                using (var db = new RetailCamControlPanelContext())
                {
                    // The job row is stamped when patched; that stamp is what makes the second
                    // call below refuse with "Job already patched".
                    Assert.NotNull(db.DataPreparationJobs.Single(w => w.JobId == jobId).PatchedUtcDateTime);
                }
                var again = Send(HttpMethod.Post, "DataPreparation/PatchData/" + jobId);
                Assert.Equal("Job already patched", Read(again));
                Assert.Equal("Job not found", Read(Send(HttpMethod.Post, "DataPreparation/PatchData/none-" + jobId)));
            }
            finally
            {
                DeleteCountingData(companyId);
                Remove(db => db.DataPreparationJobs.Where(w => w.JobId == jobId));
            }
        }

        [Fact]
        public void ReportScheduler_SchedulesAreWrittenReadAndMovedToDashboards()
        {
            // The drawn id serves as report id and company id, and it is part of the schedule's
            // name, which is how the cleanup finds every schedule row this test creates.
            long reportId = NewCompanyId();
            string name = "Report " + reportId;
            try
            {
                var schedule = new { Name = name, ReportId = reportId, Schedule = "2024-07-01T08:00:00", Active = true, OutputTemplate = "PDF", Frequency = 2, FrequencyValue = "Every Day", ReportPeriod = 3, CompanyId = reportId, Recipients = new[] { "a@example.test", "b@example.test" } };
                long id = long.Parse(Ok(Send(HttpMethod.Post, "CreateReportSchedule", schedule)));
                // The update replaces every field it sends: the output template, the report period
                // and the recipients, which go down to one.
                Ok(Send(HttpMethod.Post, "UpdateReportSchedule", new { Id = id, Name = name, ReportId = reportId, Schedule = "2024-07-01T09:00:00", Active = true, OutputTemplate = "CSV", Frequency = 2, ReportPeriod = 4, CompanyId = reportId, Recipients = new[] { "a@example.test" } }));
                // GetReportSchedule is called with POST and the id in the query string, with no
                // body.
                var read = JObject.Parse(Ok(Send(HttpMethod.Post, "GetReportSchedule?Id=" + id)));
                Assert.Equal("CSV", (string)read["OutputTemplate"]);
                Assert.Equal((4, reportId), ((long)read["ReportPeriod"], (long)read["CompanyId"]));
                Assert.Equal(new[] { "a@example.test" }, read["Recipients"].Select(s => (string)s));
                // GetReportScheduler gives the report id under "Report" and the recipients as one
                // string; with one recipient, that string is just the address.
                var scheduler = JObject.Parse(Ok(Send(HttpMethod.Get, "GetReportScheduler?Id=" + id)));
                Assert.Equal(reportId, (long)scheduler["Report"]);
                Assert.Equal("a@example.test", (string)scheduler["Recipients"]);

                // The old report's schedule sends the two dashboards: itself the first, a copy the second.
                Ok(Send(HttpMethod.Post, "PatchReportSchedulerWithDashboardIds?oldId=" + id, new { DashboardIds = new[] { reportId + 1, reportId + 2 } }));
                using (var db = new RetailCamControlPanelContext())
                {
                    // Sorted by ReportId so that the comparison does not depend on row order.
                    Assert.Equal(new[] { reportId + 1, reportId + 2 }, db.ReportSchedulerSettings.Where(w => w.Name == name).OrderBy(o => o.ReportId).Select(s => s.ReportId).ToArray());
                }

                // The schedules of a report get a dashboard instance of the new template each.
                long templateId = long.Parse(Ok(Send(HttpMethod.Post, "Dashboard/CreateTemplate", Creation(reportId, 0, "Report template", "{\"report\":1}"))));
                // Moves the schedule that points at reportId + 2 onto a new dashboard instance of
                // the template, with entitytype passed as the instance's Parameters.
                Ok(Send(HttpMethod.Post, $"PatchDashboardInstanceFromEmailSchdule?oldReportId={reportId + 2}&newReportTemplateID={templateId}&entitytype=Site"));
                using (var db = new RetailCamControlPanelContext())
                {
                    // The schedule that pointed at reportId + 2 now carries the id of the new
                    // instance, found as the one whose ReportId is not reportId + 1.
                    long newReportId = db.ReportSchedulerSettings.Single(w => w.Name == name && w.ReportId != reportId + 1).ReportId;
                    Dashboards instance = db.Dashboards.Single(w => w.Id == newReportId);
                    Assert.False(instance.IsTemplate);
                    Assert.Equal(templateId, instance.TemplateId);
                    Assert.Equal("Site", instance.Parameters);
                }
                // Id 0 matches no scheduler, and the body gives the refusal text.
                Assert.Equal("Report scheduler not found", Read(Send(HttpMethod.Get, "GetReportScheduler?Id=0")));
            }
            finally
            {
                Remove(db => db.ReportSchedulerSettings.Where(w => w.Name == name));
                // The template was created with the report id as its company id, so this removes
                // it.
                Remove(db => db.Dashboards.Where(w => w.CompanyId == reportId));
            }
        }

        [Fact]
        public void Test_TheIAMAndLoggingModules_AnswerForEachLibraryPart()
        {
            var identity = JObject.Parse(Ok(Send(HttpMethod.Get, "Test/TestIAMModule?requestLibrary=0")));
            var authorization = JObject.Parse(Ok(Send(HttpMethod.Get, "Test/TestIAMModule?requestLibrary=1")));
            // Library 0 and library 1 return the same permission list, checked by comparing its
            // serialized text, and that list includes permission 41.
            Assert.Contains(41L, identity["PermissionList"].Select(s => (long)s));
            Assert.Equal(identity["PermissionList"].ToString(), authorization["PermissionList"].ToString());
            Assert.Equal("Unknown requestLibrary", Read(Send(HttpMethod.Get, "Test/TestIAMModule?requestLibrary=2")));

            // Both logs reach the logging service's stand-in (Config.json's LoggingModuleAPIUrl).
            int exceptionLogs = ProgramFixture.StandInLogs("ExceptionLog").Count(l => (string)l["ActionDetails"] == "TestLoggingModule");
            Assert.Equal("TestLoggingModule", (string)JObject.Parse(Ok(Send(HttpMethod.Get, "Test/TestLoggingModule")))["ActionDetails"]);
            Assert.Equal(exceptionLogs + 1, ProgramFixture.StandInLogs("ExceptionLog").Count(l => (string)l["ActionDetails"] == "TestLoggingModule"));
            var userActivityLog = JObject.Parse(Ok(Send(HttpMethod.Get, "Test/TestLoggingModule?requestLibrary=1")));
            // The user activity log returned by the call must be found among the logs StandInLogs
            // reads back, matched by its Id.
            Assert.Contains(ProgramFixture.StandInLogs("UserActivityLog"), l => (string)l["Id"] == (string)userActivityLog["Id"]);
        }
    }
}
