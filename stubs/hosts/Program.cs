// Stand-ins for the outside HTTP hosts that the program calls and that cannot be had here, served on this machine
// (http://localhost:8901 unless HOSTS_URL says otherwise). Each answers only what a job of the program needs:
// - Druid SQL (POST /druid/v2/sql/): runs the query on the MariaDB database "druid", whose tables stand for the
//   Druid datasources (stubs/hosts/druid.sql); double-quoted names are read as Druid reads them.
// - The central portal's POST /api/ResellerPortal/GetPurchaseOrderDate: gives back the posted devices, each with the
//   PurchaseOrderDate of its Serial from the MariaDB database "central" (stubs/hosts/central.sql), null when none.
// - The Central Control Panel API's GET /api/Action/GetAccuracyAuditStage: the accuracy audit stages (StageValue,
//   StageName) of the database "central".
// - The ERP's (Odoo) GET /api/odoo/GetJobRoleDetails: see Odoo.cs.
// - ThingsBoard (ThingsBoardHost.cs), Airbyte (AirbyteHost.cs), the knowledge base's WordPress (WordPressHost.cs) and a
//   Presto coordinator (PrestoHost.cs): each file says what it answers.
// - Keycloak (KeycloakStandIn.cs) and the logging services (LogStandIn.cs).
// - Airflow's REST API (/api/v1/dags/…): AirflowStandIn.cs.
// - The shelf labels' access points (/esl/…): EslAccessPointStandIn.cs.
// - GitLab's repository files API (GitLabStandIn.cs), Argo CD's API server (ArgoCdStandIn.cs), a mail server
//   (SmtpStandIn.cs, SMTP on localhost:8925) and FCM's legacy send API (FcmStandIn.cs).
// - Cube.js's POST /cubejs-api/v1/load (also /api/v1/load): see CubeJs.cs; cubes are tables of the database "cubejs".
// - The data retriever's hosts (DataRetrieverHosts.cs): the RetailCam module heartbeat, the GraphQL server over Druid,
//   the Central Control Panel API's device feature check and the Pinot broker.
// - The message gateways Novu (/novu/…) and Rocket.Chat (/rocketchat/…): MessageGatewayStandIn.cs.
// - The bus data API of the data retriever's bus jobs (/busdata/…): BusDataApiStandIn.cs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Stubs.Hosts
{
    public class Program
    {
        public static void Main(string[] args)
        {
            CreateHostBuilder(args).Build().Run();
        }

        public static IHostBuilder CreateHostBuilder(string[] args)
        {
            return Host.CreateDefaultBuilder(args).ConfigureWebHostDefaults(web => web
                .UseUrls(Environment.GetEnvironmentVariable("HOSTS_URL") ?? "http://localhost:8901")
                .Configure(app =>
                {
                    app.UseRouting();
                    app.UseEndpoints(endpoints =>
                    {
                        endpoints.MapPost("/druid/v2/sql/", DruidSql);
                        endpoints.MapPost("/api/ResellerPortal/GetPurchaseOrderDate", GetPurchaseOrderDate);
                        endpoints.MapGet("/api/Action/GetAccuracyAuditStage", GetAccuracyAuditStage);
                        Odoo.Map(endpoints);
                        ThingsBoardHost.Map(endpoints);
                        AirbyteHost.Map(endpoints);
                        WordPressHost.Map(endpoints);
                        PrestoHost.Map(endpoints);
                        KeycloakStandIn.Map(endpoints);
                        LogStandIn.Map(endpoints);
                        AirflowStandIn.Map(endpoints);
                        EslAccessPointStandIn.Map(endpoints);
                        GitLabStandIn.Map(endpoints);
                        ArgoCdStandIn.Map(endpoints);
                        SmtpStandIn.Map(endpoints);
                        FcmStandIn.Map(endpoints);
                        endpoints.MapPost("/cubejs-api/v1/load", CubeJs.Load);
                        endpoints.MapPost("/api/v1/load", CubeJs.Load);
                        endpoints.MapGet("/api/action/SendHeartBeatToDB", DataRetrieverHosts.SendHeartBeat);
                        endpoints.MapGet("/api/action/GetHeartBeat", DataRetrieverHosts.GetHeartBeat);
                        endpoints.MapPost("/graphql", DataRetrieverHosts.Graphql);
                        endpoints.MapPost("/api/Action/CheckDeviceFeatureCompatibility", DataRetrieverHosts.CheckDeviceFeatureCompatibility);
                        endpoints.MapPost("/query/sql", DataRetrieverHosts.PinotSql);
                        MessageGatewayStandIn.Map(endpoints);
                        PlywoodStandIn.Map(endpoints);
                        BusDataApiStandIn.Map(endpoints);
                    });
                }));
        }

        private static string DruidConnectionString =>
            Environment.GetEnvironmentVariable("DRUID_STANDIN_DB") ?? "Server=127.0.0.1;Database=druid;Uid=dbuser;Pwd=DataManager-Sample-1";

        private static async Task DruidSql(HttpContext context)
        {
            string body = await new StreamReader(context.Request.Body).ReadToEndAsync();
            string query = JObject.Parse(body)["query"]?.ToString() ?? "";
            // Druid takes OFFSET without LIMIT; MariaDB needs a LIMIT before it.
            if (!Regex.IsMatch(query, @"\bLIMIT\b", RegexOptions.IgnoreCase))
            {
                query = Regex.Replace(query, @"\bOFFSET\b", "LIMIT 18446744073709551615 OFFSET", RegexOptions.IgnoreCase);
            }
            var rows = new List<Dictionary<string, object>>();
            try
            {
                using var connection = new MySqlConnection(DruidConnectionString);
                connection.Open();
                using (var mode = new MySqlCommand("SET SESSION sql_mode = CONCAT(@@sql_mode, ',ANSI_QUOTES')", connection))
                {
                    mode.ExecuteNonQuery();
                }
                using var command = new MySqlCommand(query, connection);
                using var reader = command.ExecuteReader();
                while (reader.Read())
                {
                    var row = new Dictionary<string, object>();
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        row[reader.GetName(i)] = reader.IsDBNull(i) ? null : reader.GetValue(i);
                    }
                    rows.Add(row);
                }
            }
            catch (MySqlException exception)
            {
                context.Response.StatusCode = StatusCodes.Status400BadRequest;
                await context.Response.WriteAsync(JsonConvert.SerializeObject(new { error = "SQL parse failed", errorMessage = exception.Message }));
                return;
            }
            context.Response.ContentType = "application/json";
            await context.Response.WriteAsync(JsonConvert.SerializeObject(rows));
        }

        private static string CentralConnectionString =>
            Environment.GetEnvironmentVariable("CENTRAL_STANDIN_DB") ?? "Server=127.0.0.1;Database=central;Uid=dbuser;Pwd=DataManager-Sample-1";

        private static async Task GetPurchaseOrderDate(HttpContext context)
        {
            JArray devices = JArray.Parse(await new StreamReader(context.Request.Body).ReadToEndAsync());
            using var connection = new MySqlConnection(CentralConnectionString);
            connection.Open();
            foreach (JObject device in devices.Children<JObject>())
            {
                using var command = new MySqlCommand("SELECT PurchaseOrderDate FROM PurchaseOrderDevices WHERE Serial = @serial", connection);
                command.Parameters.AddWithValue("@serial", device["Serial"]?.ToString());
                object date = command.ExecuteScalar();
                device["PurchaseOrderDate"] = date == null ? JValue.CreateNull() : new JValue((DateTime)date);
            }
            context.Response.ContentType = "application/json";
            await context.Response.WriteAsync(devices.ToString(Formatting.None));
        }

        private static async Task GetAccuracyAuditStage(HttpContext context)
        {
            var stages = new List<object>();
            using (var connection = new MySqlConnection(CentralConnectionString))
            {
                connection.Open();
                using var command = new MySqlCommand("SELECT StageValue, StageName FROM AccuracyAuditStages ORDER BY StageValue", connection);
                using var reader = command.ExecuteReader();
                while (reader.Read())
                {
                    stages.Add(new { StageValue = reader.GetInt32(0), StageName = reader.GetString(1) });
                }
            }
            context.Response.ContentType = "application/json";
            await context.Response.WriteAsync(JsonConvert.SerializeObject(stages));
        }
    }
}
