/*
 * Drives the Company endpoints through the shared test client. Each call goes through Send, which
 * attaches a hex AToken for an admin of the chosen company and parses the JSON envelope, whose
 * Status field carries the outcome. Settings rows are keyed by company id, so each test draws a
 * fresh random id and works through the endpoints. It checks the row with its own
 * RetailCamControlPanelContext and deletes that id's rows in a finally block. The connection test
 * opens and then stops a TCP listener between two calls, so both outcomes come from one port.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using DataManagerAPI.Databases.RetailCamControlPanel;
using DataManagerAPI.ViewModels;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace DataManagerAPI.Tests
{
    /// <summary>
    /// Company/GetCompanySettings, SaveCompanySettings, TestLDAPConnection and Test over HTTP; a listener on loopback
    /// stands for the directory server.
    /// </summary>
    [Collection("Program")]
    public class CompanySettingsTests
    {
        /// <summary>
        /// Shared with every class in the Program collection; xUnit runs the classes of one
        /// collection one at a time, so tests here never overlap with other users of the same
        /// client.
        /// </summary>
        private readonly ProgramFixture program;

        public CompanySettingsTests(ProgramFixture program)
        {
            this.program = program;
        }

        private static long NewCompanyId()
        {
            // Next(10000000) gives 0 to 9999999, so ids run from 920000000 to 929999999; two tests
            // rarely draw the same one.
            return 920000000L + Random.Shared.Next(10000000);
        }

        private JObject Send(HttpMethod method, string path, long companyId, object body = null)
        {
            var request = new HttpRequestMessage(method, path);
            // The token names the given company, and the save test expects a body Id naming any
            // other company to be refused with 403.
            request.Headers.Add("AToken", AreasApiTests.HexToken(new AccessToken { UserID = 1, Role = "admin", CompanyID = companyId }));
            if (body != null)
            {
                request.Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
            }
            // The body is parsed whatever the HTTP code, because the outcome is read from the
            // envelope's Status field.
            return JObject.Parse(program.Client.SendAsync(request).Result.Content.ReadAsStringAsync().Result);
        }

        private static void Remove(long companyId)
        {
            using var db = new RetailCamControlPanelContext();
            // Removes every settings row of the company, so it also runs cleanly when the test
            // wrote none.
            db.CompanySettings.RemoveRange(db.CompanySettings.Where(w => w.CompanyId == companyId));
            db.SaveChanges();
        }

        [Fact]
        public void GetCompanySettings_ReadsTheCompanysDirectorySettings_AndEmptyOnesWithoutARow()
        {
            long companyId = NewCompanyId();
            using (var db = new RetailCamControlPanelContext())
            {
                // Written straight through the context, so the read endpoint is checked without
                // depending on SaveCompanySettings.
                db.CompanySettings.Add(new CompanySettings { CompanyId = companyId, IsUsingAd = true, Adid = "ldap.test:10389" });
                db.SaveChanges();
            }
            try
            {
                JObject answer = Send(HttpMethod.Get, "Company/GetCompanySettings", companyId);
                Assert.Equal(200, (int)answer["Status"]);
                Assert.Equal(companyId, (long)answer["Data"]["Id"]);
                Assert.True((bool)answer["Data"]["IsUsingAD"]);
                Assert.Equal("ldap.test:10389", (string)answer["Data"]["ADId"]);

                // A second fresh id has no row, yet the answer is still 200, with IsUsingAD false
                // and ADId null rather than an error.
                JObject none = Send(HttpMethod.Get, "Company/GetCompanySettings", NewCompanyId());
                Assert.Equal(200, (int)none["Status"]);
                Assert.False((bool)none["Data"]["IsUsingAD"]);
                Assert.Null((string)none["Data"]["ADId"]);
            }
            finally
            {
                Remove(companyId);
            }
        }

        [Fact]
        public void SaveCompanySettings_AddsTheRowThenUpdatesIt_AndRefusesAnotherCompany()
        {
            long companyId = NewCompanyId();
            try
            {
                JObject added = Send(HttpMethod.Post, "Company/SaveCompanySettings", companyId, new { Id = companyId, IsUsingAD = true, ADId = "127.0.0.1:10389" });
                Assert.Equal(200, (int)added["Status"]);
                Assert.True((bool)added["Data"]["IsSuccessful"]);
                // Same company again: the row must be updated in place, so Single below finds
                // exactly one row holding the second values.
                Send(HttpMethod.Post, "Company/SaveCompanySettings", companyId, new { Id = companyId, IsUsingAD = false, ADId = "dir.test" });
                using (var db = new RetailCamControlPanelContext())
                {
                    var row = db.CompanySettings.Single(s => s.CompanyId == companyId);
                    Assert.False(row.IsUsingAd);
                    Assert.Equal("dir.test", row.Adid);
                }

                // The token still names companyId while the body names companyId + 1, so the save
                // is refused and the check below confirms no row appeared for the other company.
                JObject other = Send(HttpMethod.Post, "Company/SaveCompanySettings", companyId, new { Id = companyId + 1, IsUsingAD = true, ADId = "x" });
                Assert.Equal(403, (int)other["Status"]);
                using (var db = new RetailCamControlPanelContext())
                {
                    Assert.False(db.CompanySettings.Any(s => s.CompanyId == companyId + 1));
                }
            }
            finally
            {
                Remove(companyId);
            }
        }

        [Fact]
        public void TestLDAPConnection_IsTrueWhileTheDirectoryHostListens_AndFalseOnceItStops()
        {
            long companyId = NewCompanyId();
            // Port 0 lets the system choose a free port, which is read back from LocalEndpoint and
            // put into ADId.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            var settings = new { Id = companyId, IsUsingAD = true, ADId = "127.0.0.1:" + port };

            JObject up = Send(HttpMethod.Post, "Company/TestLDAPConnection", companyId, settings);
            // Once stopped, nothing listens on that port, so the second connection test must
            // report IsSuccessful false.
            listener.Stop();
            JObject down = Send(HttpMethod.Post, "Company/TestLDAPConnection", companyId, settings);

            Assert.Equal(200, (int)up["Status"]);
            Assert.True((bool)up["Data"]["IsSuccessful"]);
            Assert.False((bool)down["Data"]["IsSuccessful"]);
        }

        [Fact]
        public void Test_AnswersWithAJwtOnly()
        {
            // The plain client carries no JWT and gets 401, while the client from Authorized()
            // receives the body text.
            Assert.Equal(HttpStatusCode.Unauthorized, program.Client.GetAsync("Company/Test").Result.StatusCode);
            Assert.Equal("test", program.Authorized().GetStringAsync("Company/Test").Result);
        }
    }
}
