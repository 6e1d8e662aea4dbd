/*
 * Calls v1 endpoints through the program fixture's HTTP client and checks the answers and their
 * effects in the sample MySQL databases. Each test writes its rows under a fresh GUID-derived key
 * (agent name, tag or company id), calls the endpoint, and asserts on the JSON or on the rows the
 * job wrote. Cleanup runs in finally blocks, so a failed assertion still deletes those rows. Json
 * fails the test on any non-success status and shows the body.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Text;
using DataManagerAPI.Databases;
using DataManagerAPI.Databases.FreePBX;
using DataManagerAPI.Databases.InternalDashboard;
using DataManagerAPI.Databases.RetailCamControlPanel;
using MySql.Data.MySqlClient;
using Newtonsoft.Json.Linq;
using Xunit;

namespace DataManagerAPI.Tests
{
    /// <summary>
    /// The v1 jobs that were compiled before, run over HTTP as a caller does: the internal dashboard and its FreePBX
    /// migration, the metric definition and visitor capacity migrations, and the Flogo test actions.
    /// </summary>
    [Collection("Program")]
    public class V1JobsTests
    {
        private readonly ProgramFixture program;

        public V1JobsTests(ProgramFixture program)
        {
            this.program = program;
        }

        private static JToken Json(HttpResponseMessage response)
        {
            // The body is read before the assertion so that a failure message carries both the
            // status and the body; .Result blocks on each async call.
            string body = response.Content.ReadAsStringAsync().Result;
            Assert.True(response.IsSuccessStatusCode, response.StatusCode + " " + body);
            return JToken.Parse(body);
        }

        [Fact]
        public void GetInternalDashboardData_GroupsTheAnsweredCallsByAgent()
        {
            // A unique agent name isolates this row in results keyed by DestinationName.
            string agent = "agent-" + Guid.NewGuid().ToString("N");
            // Nine in the morning of the day before (UTC) should fall into the daily graph and
            // into the 0-7 days bucket.
            DateTime yesterday = DateTime.UtcNow.Date.AddDays(-1).AddHours(9);
            using (var db = new InternalDashboardContext())
            {
                db.FreePbxs.Add(new FreePbxs { CallId = "\"C\" <1>", LastApp = "Dial", Disposition = "ANSWERED", CallType = "IN", DestinationName = agent, CallDate = yesterday });
                db.SaveChanges();
            }
            try
            {
                JArray graphs = (JArray)Json(program.Client.PostAsync("InternalDashboard/GetInternalDashboardData", null).Result);

                // Three graphs are expected in this order; the first keys daily counts by agent,
                // the second nests a 0-7 days bucket under the agent.
                Assert.Equal(new[] { "Daily Answered Call", "Answered Call By Person", "Missed Call by Hour" }, graphs.Select(g => (string)g["GraphType"]));
                Assert.Equal(1, (int)graphs[0]["Data"][agent].Single()["count"]);
                Assert.Equal(1, (int)graphs[1]["Data"][agent]["Data"][0]["0-7 days"]["count"]);
            }
            finally
            {
                using var db = new InternalDashboardContext();
                db.FreePbxs.RemoveRange(db.FreePbxs.Where(w => w.DestinationName == agent));
                db.SaveChanges();
            }
        }

        [Fact]
        public void MigrateFreePbx_CopiesTheNewCallsWithTheirTypeAndDestinationName()
        {
            // The first eight characters of the tag give the device id, so the marker row, the
            // device and both cdr rows all trace back to one tag.
            string tag = Guid.NewGuid().ToString("N").Substring(0, 12);
            string deviceId = tag.Substring(0, 8);
            DateTime marker = DateTime.UtcNow.AddMinutes(-10);
            // Drops the sub-second ticks, e.g. 10:20:30.4567 becomes 10:20:30, so the marker is a
            // whole-second time like the call dates built from it.
            marker = marker.AddTicks(-(marker.Ticks % TimeSpan.TicksPerSecond));
            using (var db = new InternalDashboardContext())
            {
                // The job copies the calls after the latest one it holds; this row sets that point.
                db.FreePbxs.Add(new FreePbxs { CallId = "marker", UniqueId = "m" + tag, CallDate = marker });
                db.SaveChanges();
            }
            using (var db = new asteriskContext())
            {
                // The device's Description is expected to become the copied call's
                // DestinationName.
                db.Devices.Add(new Devices { Id = deviceId, Tech = "sip", Dial = "SIP/" + deviceId, Devicetype = "fixed", User = deviceId, Description = "Desk " + tag });
                db.SaveChanges();
            }
            using (var connection = new MySqlConnection(DBConnection.Connect("CDRdbDF")))
            {
                connection.Open();
                // Two answered calls: one five minutes before the marker, which should not be
                // copied, and one five minutes after, which should.
                using var command = new MySqlCommand("INSERT INTO cdr (calldate, clid, src, dst, dstchannel, lastapp, duration, disposition, uniqueid) VALUES " +
                    "(@old, '\"Caller\" <0123>', @src, @dev, @channel, 'Dial', 10, 'ANSWERED', @u1), (@new, '0123', @src, @dev, @channel, 'Dial', 20, 'ANSWERED', @u2)", connection);
                command.Parameters.AddWithValue("@old", marker.AddMinutes(-5));
                command.Parameters.AddWithValue("@new", marker.AddMinutes(5));
                command.Parameters.AddWithValue("@src", "src" + tag);
                command.Parameters.AddWithValue("@dev", deviceId);
                command.Parameters.AddWithValue("@channel", "SIP/" + deviceId + "-0000001a");
                command.Parameters.AddWithValue("@u1", "o" + tag);
                command.Parameters.AddWithValue("@u2", "n" + tag);
                command.ExecuteNonQuery();
            }
            try
            {
                Assert.True((bool)Json(program.Client.GetAsync("InternalDashboardMigration/MigrateFreePbx").Result)["IsSuccessful"]);

                using var db = new InternalDashboardContext();
                // Copies are found by src; Single proves the older call stayed behind.
                var copied = db.FreePbxs.Where(w => w.Sources == "src" + tag).ToList();
                var call = Assert.Single(copied);
                Assert.Equal("n" + tag, call.UniqueId);
                // The newer call is expected to be copied with CallType OUT and its own duration
                // of 20.
                Assert.Equal("OUT", call.CallType);
                Assert.Equal("Desk " + tag, call.DestinationName);
                Assert.Equal(20, call.Duration);
            }
            finally
            {
                using (var db = new InternalDashboardContext())
                {
                    // Removes the marker and any copies, then the device and the cdr rows, each in
                    // its own database.
                    db.FreePbxs.RemoveRange(db.FreePbxs.Where(w => w.UniqueId == "m" + tag || w.Sources == "src" + tag));
                    db.SaveChanges();
                }
                using (var db = new asteriskContext())
                {
                    db.Devices.RemoveRange(db.Devices.Where(w => w.Id == deviceId));
                    db.SaveChanges();
                }
                using var connection = new MySqlConnection(DBConnection.Connect("CDRdbDF"));
                connection.Open();
                using var command = new MySqlCommand("DELETE FROM cdr WHERE src = @src", connection);
                command.Parameters.AddWithValue("@src", "src" + tag);
                command.ExecuteNonQuery();
            }
        }

        [Fact]
        public void SeedingMetricDefinition_ThenMigrateVisitorCapacity_GiveTheSitesTheirThresholds()
        {
            // Random.Shared.Next(10000000) puts the company id in 940000000 to 949999999, away
            // from the other rows the migrations see.
            long companyId = 940000000L + Random.Shared.Next(10000000);
            var branch = new Ffbranches { CompanyId = companyId, BranchName = "Capacity " + companyId };
            var server = new ServerIdentifications { Guid = Guid.NewGuid().ToString() };
            bool addedServer = false;
            VisitorCapacities capacity;
            using (var db = new RetailCamControlPanelContext())
            {
                db.Ffbranches.Add(branch);
                db.SaveChanges();
                // The branch id exists only after the first SaveChanges; Type 2 with that id ties
                // the capacity to the new branch.
                capacity = new VisitorCapacities { Type = 2, TypeId = branch.Id, Capacity = 50, LiveThreshold1 = 30, LiveThreshold2 = 0, CreatedTimestamp = 1735689600, UpdatedTimestamp = 1735689600 };
                db.VisitorCapacities.Add(capacity);
                // A server identification is added only when the table is empty, and addedServer
                // makes cleanup remove only that one.
                if (!db.ServerIdentifications.Any())
                {
                    db.ServerIdentifications.Add(server);
                    addedServer = true;
                }
                db.SaveChanges();
            }
            try
            {
                // These endpoints use program.Authorized() and run in this order, since the
                // thresholds are expected to refer to the definitions seeded first.
                HttpClient client = program.Authorized();
                Assert.True((bool)Json(client.GetAsync("DataMigration/SeedingMetricDefinition").Result)["IsSuccessful"]);
                Assert.True((bool)Json(client.GetAsync("DataMigration/MigrateVisitorCapacity").Result)["IsSuccessful"]);

                using var db = new RetailCamControlPanelContext();
                var definitions = db.MetricDefinitions.Where(w => w.CompanyId == companyId).ToList();
                // Seeding is expected to give the new company two definitions, with threshold
                // counts 1 and 2.
                Assert.Equal(new[] { 1, 2 }, definitions.Select(s => s.ThresholdCount).OrderBy(o => o));
                // Only the warning level is above zero, so only it becomes a threshold of the branch.
                var threshold = Assert.Single(db.MetricThresholdConfigurations.Where(w => w.Type == 2 && w.TypeId == branch.Id.ToString()).ToList());
                Assert.Equal(30, threshold.ThresholdValue);
                // The warning value 30 is expected to point at the definition with ThresholdCount
                // 1.
                Assert.Equal(definitions.Single(d => d.ThresholdCount == 1).Id, threshold.MetricDefinitionId);
                Assert.Equal(new DateTime(2025, 1, 1), threshold.CreatedDateTime);
            }
            finally
            {
                using var db = new RetailCamControlPanelContext();
                // Rows are found by branch and company, so only this test's thresholds,
                // definitions, capacity and branch are deleted, in one SaveChanges.
                db.MetricThresholdConfigurations.RemoveRange(db.MetricThresholdConfigurations.Where(w => w.Type == 2 && w.TypeId == branch.Id.ToString()));
                db.MetricDefinitions.RemoveRange(db.MetricDefinitions.Where(w => w.CompanyId == companyId));
                db.VisitorCapacities.RemoveRange(db.VisitorCapacities.Where(w => w.Id == capacity.Id));
                db.Ffbranches.RemoveRange(db.Ffbranches.Where(w => w.Id == branch.Id));
                if (addedServer)
                {
                    db.ServerIdentifications.RemoveRange(db.ServerIdentifications.Where(w => w.Guid == server.Guid));
                }
                db.SaveChanges();
            }
        }

        private JToken Post(string path, string json)
        {
            // Sends the JSON text as the request body and hands the parsed answer to the test,
            // through Json's status check.
            return Json(program.Client.PostAsync(path, new StringContent(json, Encoding.UTF8, "application/json")).Result);
        }

        [Fact]
        public void FlogoEvaluate_HandsBackTheBreachedFlagItWasGiven()
        {
            // The answer is expected to repeat the Breached flag it was given and to carry a count
            // of 227.
            JToken answer = Post("TestGround/FlogoEvaluate", "{\"Breached\":true}");

            Assert.Equal(200, (int)answer["Status"]);
            Assert.True((bool)answer["Data"]["Breached"]);
            Assert.Equal(227, (int)answer["Data"]["count"]);
        }

        [Fact]
        public void FlogoActions_MarkThePayloadWithTheirName()
        {
            // Each action is expected to put its own name into modifiedObj; the second call also
            // shows that the payload's field a is kept.
            Assert.Equal("FlogoAction1", (string)Post("TestGround/FlogoAction1", "{\"a\":1}")["Data"]["modifiedObj"]);
            JToken second = Post("TestGround/FlogoAction2", "{\"a\":2}");
            Assert.Equal("FlogoAction2", (string)second["Data"]["modifiedObj"]);
            Assert.Equal(2, (int)second["Data"]["a"]);
        }
    }
}
