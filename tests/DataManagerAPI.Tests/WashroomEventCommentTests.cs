/*
 * Integration tests that call the washroom task, event, event-type and user-comment endpoints over
 * HTTP through the shared program client, then check the JSON replies and rows read directly
 * through RetailCamControlPanelContext. Washroom tests build their own branch, two areas, a
 * grouping row and a metric in a disposable helper, and its Dispose deletes them again, along with
 * any tasks the test made for the area. Event and comment tests keep their rows apart with a
 * GUID-based name or a random company id. AreaOf narrows a Washroom view down to the single area
 * of the test's own site, so each assertion reads only that site's data.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using DataManagerAPI.Databases.RetailCamControlPanel;
using Newtonsoft.Json.Linq;
using Xunit;
using static DataManagerAPI.Tests.LogsNotificationsMessagesTests;

namespace DataManagerAPI.Tests
{
    /// <summary>
    /// api/v2/Washroom, api/v3/Event and api/v3/UserComment through the running program, on rows each test makes.
    /// </summary>
    [Collection("Program")]
    public class WashroomEventCommentTests
    {
        /// <summary>
        /// Injected by xUnit from the "Program" collection, so every test in that collection shares
        /// one running program and its Client.
        /// </summary>
        private readonly ProgramFixture program;

        public WashroomEventCommentTests(ProgramFixture program)
        {
            this.program = program;
        }

        /// <summary>
        /// A company's site with an area group that groups one washroom area, whose FC05 metric has a threshold.
        /// </summary>
        private sealed class WashroomSite : IDisposable
        {
            /// <summary>
            /// Random.Shared.Next(100000000) gives 0 to 99999999, so ids fall in 800000000 to
            /// 899999999. The branch and area codes are derived from this id, which makes clashes
            /// between tests unlikely but not impossible.
            /// </summary>
            public readonly long CompanyId = 800000000L + Random.Shared.Next(100000000);
            public readonly Ffbranches Branch;
            public readonly Ffareas Group;
            public readonly Ffareas Area;

            public WashroomSite()
            {
                using var db = new RetailCamControlPanelContext();
                Branch = new Ffbranches { CompanyId = CompanyId, BranchCode = "WR" + CompanyId, BranchName = "Washroom site", Timezone = "UTC" };
                db.Ffbranches.Add(Branch);
                // Saving here gives Branch its Id before the two areas use it as BranchId. The
                // second save does the same for Group.Id and Area.Id, which the grouping row and
                // the metric need.
                db.SaveChanges();
                Group = new Ffareas { BranchId = Branch.Id, Name = "Level 1 washrooms", AreaCode = "G" + CompanyId, AreaType = 1 };
                Area = new Ffareas { BranchId = Branch.Id, Name = "Ladies", AreaCode = "A" + CompanyId, AreaType = 1 };
                db.Ffareas.AddRange(Group, Area);
                db.SaveChanges();
                db.AreaGroupingConfigurations.Add(new AreaGroupingConfigurations { ParentAreaId = Group.Id, ChildAreaId = Area.Id });
                // The tests expect GetMetrics to report CurrentValue 61 for this row and
                // ResetMetricCurrentValue to set it to 0.
                db.WashroomAreaMetrics.Add(new WashroomAreaMetrics { AreaId = Area.Id, MetricCode = "FC05", ThresholdValue = 50, CurrentValue = 61, LastUpdatedDateTime = DateTime.UtcNow });
                db.SaveChanges();
            }

            /// <summary>
            /// Washroom GET views are sent this token, built by HexToken from 1 and CompanyId.
            /// Requests made through Post carry no token.
            /// </summary>
            public string AToken => HexToken(1, CompanyId);

            /// <summary>
            /// Deletes children before parents: tasks and metrics of Area, grouping rows under
            /// Group, every area of the branch, then the branch, all in one SaveChanges. Tasks
            /// created through the API during a test are removed too, because they are matched by
            /// AreaId.
            /// </summary>
            public void Dispose()
            {
                using var db = new RetailCamControlPanelContext();
                db.WashroomTasks.RemoveRange(db.WashroomTasks.Where(t => t.AreaId == Area.Id));
                db.WashroomAreaMetrics.RemoveRange(db.WashroomAreaMetrics.Where(m => m.AreaId == Area.Id));
                db.AreaGroupingConfigurations.RemoveRange(db.AreaGroupingConfigurations.Where(g => g.ParentAreaId == Group.Id));
                db.Ffareas.RemoveRange(db.Ffareas.Where(a => a.BranchId == Branch.Id));
                db.Ffbranches.RemoveRange(db.Ffbranches.Where(b => b.Id == Branch.Id));
                db.SaveChanges();
            }
        }

        private JToken Post(string url, object body = null) => Send(program.Client, HttpMethod.Post, url, body);

        /// <summary>
        /// Calls api/v2/Washroom/{action}, picks the SiteList entry whose Id is the site's branch,
        /// requires exactly one area group and checks that it is Group. It then returns that
        /// group's single area entry. Single throws when a list is empty or has more than one item,
        /// so an unexpected shape fails the test. For example, AreaOf(site, "GetMetrics")["Data"]
        /// is the area's metric list.
        /// </summary>
        private JToken AreaOf(WashroomSite site, string action)
        {
            JToken data = Send(program.Client, HttpMethod.Get, "api/v2/Washroom/" + action, null, site.AToken)["Data"];
            JToken group = data["SiteList"].Single(s => (long)s["Id"] == site.Branch.Id)["AreaGroupList"].Single();
            Assert.Equal(site.Group.Id, (long)group["Id"]);
            return group["AreaList"].Single();
        }

        [Fact]
        public void WashroomTask_GoesFromCreatedToClosed_ThroughTheAreasAndTasksViews()
        {
            using var site = new WashroomSite();
            // With no task yet, the area reports ProgressStatus 0.
            Assert.Equal(0, (int)AreaOf(site, "GetAreas")["ProgressStatus"]);
            JToken metric = AreaOf(site, "GetMetrics")["Data"].Single();
            Assert.Equal("FC05", (string)metric["MetricCode"]);
            Assert.Equal(61, (double)metric["CurrentValue"]);

            Assert.Equal("Task Created", (string)Post($"api/v2/Washroom/CreateTask?areaId={site.Area.Id}&metricCode=FC05&triggerType=Auto")["Message"]);
            // The task's Id is kept here because CompleteTask needs it later.
            JToken task = AreaOf(site, "GetTasks")["Data"].Single();
            // A newly created task is not active until AcceptTasks runs.
            Assert.False((bool)task["IsActive"]);
            // After creation the area's ProgressStatus is 1, and the company-wide count shows one
            // task in the Created state.
            Assert.Equal(1, (int)AreaOf(site, "GetAreas")["ProgressStatus"]);
            Assert.Equal(1, (int)Send(program.Client, HttpMethod.Get, "api/v2/Washroom/GetTaskCountInfo", null, site.AToken)["Data"]["Created"]);

            Assert.Equal(200, (int)Post($"api/v2/Washroom/AcceptTasks?areaId={site.Area.Id}")["Status"]);
            Assert.True((bool)AreaOf(site, "GetTasks")["Data"].Single()["IsActive"]);
            Assert.Equal(200, (int)Post($"api/v2/Washroom/StartCleaning?areaId={site.Area.Id}")["Status"]);
            // Once cleaning starts, the area reports ProgressStatus 3.
            Assert.Equal(3, (int)AreaOf(site, "GetAreas")["ProgressStatus"]);
            Assert.Equal(200, (int)Post($"api/v2/Washroom/CompleteTask?areaId={site.Area.Id}&taskId={(long)task["Id"]}")["Status"]);
            Assert.True((bool)AreaOf(site, "GetTasks")["Data"].Single()["IsCompleted"]);
            Assert.Equal("Cleaning Completed", (string)Post($"api/v2/Washroom/CompleteCleaning?areaId={site.Area.Id}")["Message"]);

            // A closed cleaning leaves no task to show and the area clean.
            Assert.Empty(Send(program.Client, HttpMethod.Get, "api/v2/Washroom/GetTasks", null, site.AToken)["Data"]["SiteList"]
                .Where(s => (long)s["Id"] == site.Branch.Id));
            // The area is back at ProgressStatus 0, the value it had before the task existed.
            Assert.Equal(0, (int)AreaOf(site, "GetAreas")["ProgressStatus"]);
        }

        [Fact]
        public void WashroomTask_StepsOutOfOrderAreRefused()
        {
            using var site = new WashroomSite();
            // Failures are read from the Status field of the reply body, not from the HTTP status
            // code. Starting a cleaning before any task exists yields 500.
            Assert.Equal(500, (int)Post($"api/v2/Washroom/StartCleaning?areaId={site.Area.Id}")["Status"]);
            // No triggerType is sent; CreateTask_WithoutATriggerTypeIsAQrTask checks how that case
            // is stored.
            Post($"api/v2/Washroom/CreateTask?areaId={site.Area.Id}&metricCode=FC05");
            long taskId = (long)AreaOf(site, "GetTasks")["Data"].Single()["Id"];
            // Not accepted yet: no cleaning to start, no task being cleaned, no cleaning to complete.
            Assert.Equal(500, (int)Post($"api/v2/Washroom/StartCleaning?areaId={site.Area.Id}")["Status"]);
            Assert.Equal(500, (int)Post($"api/v2/Washroom/CompleteTask?areaId={site.Area.Id}&taskId={taskId}")["Status"]);
            Assert.Equal(500, (int)Post($"api/v2/Washroom/CompleteCleaning?areaId={site.Area.Id}")["Status"]);
            // A task of another area is not this area's.
            Post($"api/v2/Washroom/AcceptTasks?areaId={site.Area.Id}");
            Post($"api/v2/Washroom/StartCleaning?areaId={site.Area.Id}");
            Assert.Equal(500, (int)Post($"api/v2/Washroom/CompleteTask?areaId={site.Group.Id}&taskId={taskId}")["Status"]);
            // An area id of -1 matches no area, so CreateTask refuses it.
            Assert.Equal(500, (int)Post($"api/v2/Washroom/CreateTask?areaId=-1&metricCode=FC05")["Status"]);
        }

        [Fact]
        public void CreateTask_WithoutATriggerTypeIsAQrTask()
        {
            using var site = new WashroomSite();
            Post($"api/v2/Washroom/CreateTask?areaId={site.Area.Id}&metricCode=FC05");
            using var db = new RetailCamControlPanelContext();
            // Reads the stored row directly and compares its int TriggerType with the QR enum
            // value cast to int.
            Assert.Equal((int)VelbeMex.Enums.WashroomTaskTriggerType.QR, db.WashroomTasks.Single(t => t.AreaId == site.Area.Id).TriggerType);
        }

        [Fact]
        public void ResetMetricCurrentValue_SetsTheAreasMetricToZero()
        {
            using var site = new WashroomSite();
            // The metric code travels in the JSON body, while the area id is part of the route.
            Assert.Equal(200, (int)Post($"api/v2/Washroom/Area/{site.Area.Id}/ResetMetricCurrentValue", new { MetricCode = "FC05" })["Status"]);
            Assert.Equal(0, (double)AreaOf(site, "GetMetrics")["Data"].Single()["CurrentValue"]);
            // A metric code the area does not have is refused with Status 500.
            Assert.Equal(500, (int)Post($"api/v2/Washroom/Area/{site.Area.Id}/ResetMetricCurrentValue", new { MetricCode = "NONE" })["Status"]);
        }

        [Fact]
        public void EventTypeAndEvent_AreCreatedUpdatedAndDeleted_AndAnUnknownIdIsRefused()
        {
            // Eight hex characters of a new GUID keep this name apart from those of other runs.
            string name = "type" + Guid.NewGuid().ToString("N").Substring(0, 8);
            long typeId = (long)Post("api/v3/Event/EventType", new { Name = name })["Id"];
            Assert.Equal(name + "2", (string)Send(program.Client, HttpMethod.Put, $"api/v3/Event/EventType/{typeId}", new { Name = name + "2" })["Name"]);
            Send(program.Client, HttpMethod.Delete, $"api/v3/Event/EventType/{typeId}");
            using (var db = new RetailCamControlPanelContext())
            {
                Assert.False(db.EventTypes.Any(t => t.Id == typeId));
            }
            // The client is called directly so the HTTP status code can be checked. Deleting an id
            // that is already gone returns 400.
            Assert.Equal(HttpStatusCode.BadRequest, program.Client.DeleteAsync($"api/v3/Event/EventType/{typeId}").Result.StatusCode);

            long eventId = (long)Post("api/v3/Event", new { Name = name, StartDate = "2025-03-01T09:00:00", EndDate = "2025-03-02T18:00:00" })["Id"];
            JToken updated = Send(program.Client, HttpMethod.Put, $"api/v3/Event/{eventId}", new { Name = name, StartDate = "2025-03-05T09:00:00", EndDate = "2025-03-06T18:00:00" });
            // The dates are sent without an offset, and the reply is expected to return the same
            // wall-clock time.
            Assert.Equal(new DateTime(2025, 3, 5, 9, 0, 0), (DateTime)updated["StartDate"]);
            using (var db = new RetailCamControlPanelContext())
            {
                Assert.Equal(new DateTime(2025, 3, 6, 18, 0, 0), db.Events.Single(e => e.Id == eventId).EndDate);
            }
            Send(program.Client, HttpMethod.Delete, $"api/v3/Event/{eventId}");
            // Updating an event that has already been deleted returns HTTP 400.
            Assert.Equal(HttpStatusCode.BadRequest, program.Client.PutAsync($"api/v3/Event/{eventId}",
                new StringContent("{\"Name\":\"x\"}", System.Text.Encoding.UTF8, "application/json")).Result.StatusCode);
        }

        [Fact]
        public void UserComment_DateCommentKeepsItsRange_IsEdited_AndIsDeletedWithIt()
        {
            long companyId = 800000000L + Random.Shared.Next(100000000);
            // A type 1 comment carries a date range as its Detail, which is stored as a
            // DateCommentDetails row.
            Post("api/v3/UserComment", new
            {
                Type = 1, CompanyId = companyId, UserId = 5, Comment = "closed for renovation",
                Detail = new { StartUtcDateTime = "2025-04-01T00:00:00", EndUtcDateTime = "2025-04-03T00:00:00" },
            });
            using (var db = new RetailCamControlPanelContext())
            {
                var comment = db.UserComments.Single(c => c.CompanyId == companyId);
                Assert.Equal(new DateTime(2025, 4, 3), db.DateCommentDetails.Single(d => d.UserCommentId == comment.Id).EndUtcDateTime);

                // The update is a POST to the comment's id path, with the shortened range ending
                // on April 2.
                Post($"api/v3/UserComment/{comment.Id}", new
                {
                    Id = comment.Id, Comment = "reopened early",
                    Detail = new { StartUtcDateTime = "2025-04-01T00:00:00", EndUtcDateTime = "2025-04-02T00:00:00" },
                });
            }
            // A fresh context is used because an EF Core context that already tracks the comment
            // returns its tracked copy, which would hide the edit.
            using (var db = new RetailCamControlPanelContext())
            {
                var comment = db.UserComments.Single(c => c.CompanyId == companyId);
                Assert.Equal("reopened early", comment.Comment);
                Assert.Equal(new DateTime(2025, 4, 2), db.DateCommentDetails.Single(d => d.UserCommentId == comment.Id).EndUtcDateTime);

                Send(program.Client, HttpMethod.Delete, $"api/v3/UserComment/{comment.Id}");
                // These queries run against the database, so they see the deletion. Both the
                // comment and its date detail must be gone.
                Assert.False(db.UserComments.Any(c => c.Id == comment.Id));
                Assert.False(db.DateCommentDetails.Any(d => d.UserCommentId == comment.Id));
            }
        }

        [Fact]
        public void UserComment_ADetailItsTypeDoesNotAcceptIsRefusedAndNothingIsStored()
        {
            long companyId = 800000000L + Random.Shared.Next(100000000);
            // The body is raw JSON so that its Detail carries EntityType but no EntityId, unlike
            // the type 2 comment that the last test stores successfully.
            var response = program.Client.PostAsync("api/v3/UserComment", new StringContent(
                $"{{\"Type\":2,\"CompanyId\":{companyId},\"UserId\":5,\"Comment\":\"c\",\"Detail\":{{\"EntityType\":3}}}}",
                System.Text.Encoding.UTF8, "application/json")).Result;
            Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
            using var db = new RetailCamControlPanelContext();
            // The refused request must leave no comment at all for this company.
            Assert.False(db.UserComments.Any(c => c.CompanyId == companyId));
        }

        [Fact]
        public void UserComment_EntityCommentLinksTheRecord()
        {
            long companyId = 800000000L + Random.Shared.Next(100000000);
            Post("api/v3/UserComment", new { Type = 2, CompanyId = companyId, UserId = 5, Comment = "see device", Detail = new { EntityType = 3, EntityId = "DEV-9" } });
            using var db = new RetailCamControlPanelContext();
            var comment = db.UserComments.Single(c => c.CompanyId == companyId);
            var detail = db.EntityCommentDetails.Single(d => d.UserCommentId == comment.Id);
            Assert.Equal("DEV-9", detail.EntityId);
            // The detail is removed before its comment, and both are deleted here because no
            // fixture cleans up after this test.
            db.EntityCommentDetails.Remove(detail);
            db.UserComments.Remove(comment);
            db.SaveChanges();
        }
    }
}
