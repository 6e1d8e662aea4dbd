/*
 * Checks DBConnection.Connect and Config against the sample configuration, and makes one
 * write-and-read round trip through InternalDashboardContext. Connect takes an entry name and
 * returns a connection string, or an empty string when the entry is missing, disabled or has an
 * empty user id. One test points the config directory at a temporary Config.json to reach those
 * cases and restores the sample setting afterwards.
 */
using System;
using System.IO;
using System.Linq;
using DataManagerAPI.Databases;
using DataManagerAPI.Databases.InternalDashboard;
using DataManagerAPI.Helpers;
using MySql.Data.MySqlClient;
using Xunit;

namespace DataManagerAPI.Tests
{
    public class DatabaseTests
    {
        public DatabaseTests()
        {
            SampleConfig.Use();
        }

        [Theory]
        [InlineData("InternalDashboardDF", "InternalDashboard")]
        [InlineData("RetailCamControlPanelDF", "RetailCamControlPanel")]
        public void Connect_BuildsAConnectionStringThatOpensTheConfiguredDatabase(string name, string database)
        {
            using var connection = new MySqlConnection(DBConnection.Connect(name));
            // Opening proves the string is usable, and connection.Database then shows which
            // catalog it selected.
            connection.Open();
            Assert.Equal(database, connection.Database);
        }

        [Fact]
        public void Connect_MySqlEntryRenamesTheKeywords()
        {
            // This entry is expected to come out with the Uid, Pwd and Database keywords rather
            // than the config's field names.
            string connectionString = DBConnection.Connect("FreePBXDF");
            Assert.Contains("Uid=dbuser", connectionString);
            Assert.Contains("Pwd=", connectionString);
            Assert.Contains("Database=asterisk", connectionString);
        }

        [Fact]
        public void Connect_GivesEmptyForAMissingOrDisabledEntry()
        {
            string dir = Path.Combine(Path.GetTempPath(), "dm-config-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            // OffDF differs from a usable entry only by IsEnabled false, and NoUserDF only by an
            // empty UserID, so each empty answer traces back to that single field.
            File.WriteAllText(Path.Combine(dir, "Config.json"),
                "{\"DatabaseConnectionString\":[{\"Name\":\"OffDF\",\"DatabaseType\":1,\"IsEnabled\":false,\"DataSource\":\"127.0.0.1\",\"UserID\":\"u\",\"Password\":\"p\",\"InitialCatalog\":\"c\"}," +
                "{\"Name\":\"NoUserDF\",\"DatabaseType\":1,\"IsEnabled\":true,\"DataSource\":\"127.0.0.1\",\"UserID\":\"\",\"Password\":\"p\",\"InitialCatalog\":\"c\"}]}");
            try
            {
                // The environment variable is process-wide, so the finally block must restore the
                // sample config before other tests in the process read it.
                Environment.SetEnvironmentVariable(Utility.ConfigDirSetting, dir);
                Assert.Equal("", DBConnection.Connect("OffDF"));
                Assert.Equal("", DBConnection.Connect("NoUserDF"));
                Assert.Equal("", DBConnection.Connect("MissingDF"));
            }
            finally
            {
                SampleConfig.Use();
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void Config_GetJwtTokenReadsTheSampleSection()
        {
            var jwt = Config.GetJwtToken();
            Assert.Equal("http://localhost:8900", jwt.ValidIssuer);
            Assert.False(string.IsNullOrEmpty(jwt.Secret));
        }

        [Fact]
        public void InternalDashboardContext_ReadsTheRowsItWrote()
        {
            string callId = "test-" + Guid.NewGuid().ToString("N");
            using (var db = new InternalDashboardContext())
            {
                // A whole-second CallDate lets the read-back be compared for exact equality.
                db.FreePbxs.Add(new FreePbxs { CallId = callId, CallType = "inbound", Duration = 42, CallDate = new DateTime(2026, 1, 2, 3, 4, 5) });
                db.SaveChanges();
            }
            // A second context does the read, so the values come from the database and not from
            // the first context's tracked entity.
            using (var db = new InternalDashboardContext())
            {
                var row = db.FreePbxs.Single(r => r.CallId == callId);
                Assert.Equal("inbound", row.CallType);
                Assert.Equal(42, row.Duration);
                Assert.Equal(new DateTime(2026, 1, 2, 3, 4, 5), row.CallDate);
            }
        }
    }
}
