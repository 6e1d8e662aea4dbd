// Stand-ins for the outside hosts the data retriever jobs call (registered in Program.cs):
// - The RetailCam module's heartbeat GET /api/action/SendHeartBeatToDB?ServiceName=...: keeps the last heartbeat time
//   of each service while it runs; GET /api/action/GetHeartBeat?ServiceName=... gives it back.
// - The GraphQL server over Druid (POST /graphql): answers the deviceHealthCheck query (serial list, uploadedUtcDateTime
//   range, limit, page) from the Druid datasource "device-health-check-log" of the MariaDB database "druid".
// - The Central Control Panel API's POST /api/Action/CheckDeviceFeatureCompatibility: for each posted serial, the
//   asked features with IsCompatible from the table DeviceModuleFeatures of the database "central".
// - The Pinot broker (POST /query/sql {"sql": ...}): runs the query on the database "druid" (double-quoted names as
//   Pinot reads them) and answers {"resultTable": {"dataSchema": {"columnNames"}, "rows"}}.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Stubs.Hosts
{
    /// <summary>
    /// SendHeartBeat and GetHeartBeat share HeartBeats in process memory, so the last heartbeat is
    /// kept only while the stub runs. The other handlers each open their own MariaDB connection per
    /// request and answer straight from its rows.
    /// </summary>
    public static class DataRetrieverHosts
    {
        private static readonly ConcurrentDictionary<string, DateTime> HeartBeats = new ConcurrentDictionary<string, DateTime>();

        private static string DruidConnectionString =>
            Environment.GetEnvironmentVariable("DRUID_STANDIN_DB") ?? "Server=127.0.0.1;Database=druid;Uid=dbuser;Pwd=DataManager-Sample-1";

        private static string CentralConnectionString =>
            Environment.GetEnvironmentVariable("CENTRAL_STANDIN_DB") ?? "Server=127.0.0.1;Database=central;Uid=dbuser;Pwd=DataManager-Sample-1";

        public static Task SendHeartBeat(HttpContext context)
        {
            string service = context.Request.Query["ServiceName"].ToString();
            HeartBeats[service] = DateTime.UtcNow;
            context.Response.ContentType = "application/json";
            return context.Response.WriteAsync(JsonConvert.SerializeObject(new { IsSuccessful = true, ServiceName = service }));
        }

        public static Task GetHeartBeat(HttpContext context)
        {
            string service = context.Request.Query["ServiceName"].ToString();
            context.Response.ContentType = "application/json";
            return context.Response.WriteAsync(JsonConvert.SerializeObject(new
            {
                ServiceName = service,
                LastHeartBeat = HeartBeats.TryGetValue(service, out var time) ? time : (DateTime?)null
            }));
        }

        /// <summary>
        /// The deviceHealthCheck query: serial "a,b" (a list), uploadedUtcDateTime ">= 'x' and <= 'y'", limit, page.
        /// </summary>
        public static async Task Graphql(HttpContext context)
        {
            string body = await new StreamReader(context.Request.Body).ReadToEndAsync();
            string query = JObject.Parse(body)["query"]?.ToString() ?? "";
            context.Response.ContentType = "application/json";
            if (!query.Contains("deviceHealthCheck"))
            {
                await context.Response.WriteAsync(JsonConvert.SerializeObject(new { errors = new[] { new { message = "Only deviceHealthCheck is served here" } } }));
                return;
            }
            // Arguments are pulled from the query text by regex, so GraphQL variables ($name) are
            // not resolved. Each row always carries serial and uploadedUTCDateTime, whatever
            // fields the query selects; a GraphQL server returns only the selected fields.
            string Arg(string name) => Regex.Match(query, name + @"\s*:\s*(""(?:[^""\\]|\\.)*""|\d+)").Groups[1].Value;
            string serialArg = Arg("serial");
            var serials = serialArg.Length > 1 ? JsonConvert.DeserializeObject<string>(serialArg).Split(',').Select(s => s.Trim()).Where(s => s != "").ToList() : new List<string>();
            string range = Arg("uploadedUtcDateTime");
            var bounds = Regex.Matches(range.Length > 1 ? JsonConvert.DeserializeObject<string>(range) : "", @"(>=|<=|>|<)\s*'([^']*)'")
                .Select(m => (Op: m.Groups[1].Value, Value: m.Groups[2].Value)).ToList();
            int limit = int.TryParse(Arg("limit"), out var l) ? l : 100;
            int page = int.TryParse(Arg("page"), out var p) ? Math.Max(p, 1) : 1;

            var rows = new List<object>();
            using (var connection = new MySqlConnection(DruidConnectionString))
            {
                connection.Open();
                using var command = new MySqlCommand { Connection = connection };
                var where = new List<string>();
                if (serials.Count > 0)
                {
                    where.Add("Serial IN (" + string.Join(",", serials.Select((s, i) => "@s" + i)) + ")");
                    for (int i = 0; i < serials.Count; i++) command.Parameters.AddWithValue("@s" + i, serials[i]);
                }
                for (int i = 0; i < bounds.Count; i++)
                {
                    where.Add("UploadedUTCDateTime " + bounds[i].Op + " @b" + i);
                    command.Parameters.AddWithValue("@b" + i, bounds[i].Value);
                }
                command.CommandText = "SELECT Serial, UploadedUTCDateTime FROM `device-health-check-log`"
                    + (where.Count > 0 ? " WHERE " + string.Join(" AND ", where) : "")
                    + " ORDER BY UploadedUTCDateTime LIMIT @limit OFFSET @offset";
                command.Parameters.AddWithValue("@limit", limit);
                command.Parameters.AddWithValue("@offset", (page - 1) * limit);
                using var reader = command.ExecuteReader();
                while (reader.Read())
                {
                    rows.Add(new { serial = reader.IsDBNull(0) ? null : reader.GetString(0), uploadedUTCDateTime = reader.IsDBNull(1) ? null : reader.GetString(1) });
                }
            }
            await context.Response.WriteAsync(JsonConvert.SerializeObject(new { data = new { deviceHealthCheck = new { data = rows, count = rows.Count } } }));
        }

        public static async Task CheckDeviceFeatureCompatibility(HttpContext context)
        {
            JObject input = JObject.Parse(await new StreamReader(context.Request.Body).ReadToEndAsync());
            var serials = input["serial"]?.ToObject<List<string>>() ?? new List<string>();
            var features = input["featureNameToCheckList"]?.ToObject<List<string>>() ?? new List<string>();
            var output = new List<object>();
            using (var connection = new MySqlConnection(CentralConnectionString))
            {
                connection.Open();
                foreach (string serial in serials)
                {
                    var list = new List<object>();
                    foreach (string feature in features)
                    {
                        using var command = new MySqlCommand("SELECT IsCompatible FROM DeviceModuleFeatures WHERE Serial = @serial AND FeatureName = @feature", connection);
                        command.Parameters.AddWithValue("@serial", serial);
                        command.Parameters.AddWithValue("@feature", feature);
                        object compatible = command.ExecuteScalar();
                        list.Add(new { FeatureName = feature, IsCompatible = compatible != null && Convert.ToBoolean(compatible) });
                    }
                    output.Add(new { serial, ModuleFeatureList = list });
                }
            }
            context.Response.ContentType = "application/json";
            await context.Response.WriteAsync(JsonConvert.SerializeObject(output));
        }

        public static async Task PinotSql(HttpContext context)
        {
            string sql = JObject.Parse(await new StreamReader(context.Request.Body).ReadToEndAsync())["sql"]?.ToString() ?? "";
            var names = new List<string>();
            var rows = new List<object[]>();
            try
            {
                using var connection = new MySqlConnection(DruidConnectionString);
                connection.Open();
                using (var mode = new MySqlCommand("SET SESSION sql_mode = CONCAT(@@sql_mode, ',ANSI_QUOTES')", connection))
                {
                    mode.ExecuteNonQuery();
                }
                // The SQL runs as MariaDB SQL, with ANSI_QUOTES set above so that double-quoted
                // names work, so functions or syntax that only Pinot has will fail here.
                using var command = new MySqlCommand(sql, connection);
                using var reader = command.ExecuteReader();
                for (int i = 0; i < reader.FieldCount; i++) names.Add(reader.GetName(i));
                while (reader.Read())
                {
                    var row = new object[reader.FieldCount];
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        row[i] = reader.IsDBNull(i) ? null : reader.GetValue(i) is DateTime t ? t.ToString("yyyy-MM-ddTHH:mm:ss") : reader.GetValue(i);
                    }
                    rows.Add(row);
                }
            }
            catch (MySqlException exception)
            {
                context.Response.StatusCode = StatusCodes.Status400BadRequest;
                await context.Response.WriteAsync(JsonConvert.SerializeObject(new { exceptions = new[] { new { message = exception.Message } } }));
                return;
            }
            context.Response.ContentType = "application/json";
            // dataSchema holds only columnNames; the Pinot broker also sends columnDataTypes next
            // to it.
            await context.Response.WriteAsync(JsonConvert.SerializeObject(new { resultTable = new { dataSchema = new { columnNames = names }, rows } }));
        }
    }
}
