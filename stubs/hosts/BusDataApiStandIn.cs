// Stands in for the bus data API that the data retriever's bus jobs call (DataRetrieverService.GetBusVinOdometerSpeedData
// and DataRetrieverAPI, base address Config.json's BusDataAPIUrl), answering from the MariaDB database "busdata"
// (stubs/hosts/busdata.sql):
// - POST /busdata/GetBusVinOdometerSpeedData {serials}: {gps, counting}, the latest GPS reading and the latest count of
//   each serial that has one, in the order of the serials.
// - POST /busdata/GetStationCountingValues [ticket sales rows]: {IsSuccessful, Data}, the posted rows whose station has
//   passenger counts in the hour of the sale, each with those counts (CountIn, CountOut).
// - POST /busdata/PostToCamera/{params}: {IsSuccessful, Data}, the number of rows posted.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Stubs.Hosts
{
    public static class BusDataApiStandIn
    {
        private static string ConnectionString =>
            Environment.GetEnvironmentVariable("BUSDATA_STANDIN_DB") ?? "Server=127.0.0.1;Database=busdata;Uid=dbuser;Pwd=DataManager-Sample-1";

        public static void Map(IEndpointRouteBuilder endpoints)
        {
            endpoints.MapPost("/busdata/GetBusVinOdometerSpeedData", GetBusVinOdometerSpeedData);
            endpoints.MapPost("/busdata/GetStationCountingValues", GetStationCountingValues);
            endpoints.MapPost("/busdata/PostToCamera/{**reqUrlParams}", PostToCamera);
        }

        private static async Task GetBusVinOdometerSpeedData(HttpContext context)
        {
            var serials = JObject.Parse(await new StreamReader(context.Request.Body).ReadToEndAsync())["serials"] as JArray ?? new JArray();
            var gps = new JArray();
            var counting = new JArray();
            using (var connection = new MySqlConnection(ConnectionString))
            {
                connection.Open();
                foreach (var serial in serials)
                {
                    var reading = Latest(connection, "SELECT serial, lat, `long`, averageSpeed, maxSpeed, odometer, modDate FROM BusGps WHERE serial = @serial ORDER BY modDate DESC LIMIT 1", serial.ToString());
                    if (reading != null) gps.Add(reading);
                    var count = Latest(connection, "SELECT id, serial, counting1, counting2, modDate FROM BusCounting WHERE serial = @serial ORDER BY modDate DESC LIMIT 1", serial.ToString());
                    if (count != null) counting.Add(count);
                }
            }
            context.Response.ContentType = "application/json";
            await context.Response.WriteAsync(new JObject { ["gps"] = gps, ["counting"] = counting }.ToString(Formatting.None));
        }

        private static JObject Latest(MySqlConnection connection, string sql, string serial)
        {
            using var command = new MySqlCommand(sql, connection);
            command.Parameters.AddWithValue("@serial", serial);
            using var reader = command.ExecuteReader();
            if (!reader.Read()) return null;
            var row = new JObject();
            for (int i = 0; i < reader.FieldCount; i++) row[reader.GetName(i)] = JToken.FromObject(reader.GetValue(i));
            return row;
        }

        private static async Task GetStationCountingValues(HttpContext context)
        {
            JArray rows;
            try
            {
                rows = JArray.Parse(await new StreamReader(context.Request.Body).ReadToEndAsync());
            }
            catch (JsonReaderException exception)
            {
                context.Response.StatusCode = StatusCodes.Status400BadRequest;
                await context.Response.WriteAsync(exception.Message);
                return;
            }
            var counted = new JArray();
            using (var connection = new MySqlConnection(ConnectionString))
            {
                connection.Open();
                foreach (JObject row in rows.Children<JObject>())
                {
                    using var command = new MySqlCommand("SELECT SUM(CountIn), SUM(CountOut) FROM StationCounting WHERE BusStationId = @station" +
                        " AND CountDateTime >= @hour AND CountDateTime < @hour + INTERVAL 1 HOUR HAVING COUNT(*) > 0", connection);
                    DateTime sold = row["TicketSoldDateTime"].Value<DateTime>();
                    command.Parameters.AddWithValue("@station", row["BusStationId"]?.ToString());
                    command.Parameters.AddWithValue("@hour", new DateTime(sold.Year, sold.Month, sold.Day, sold.Hour, 0, 0));
                    using var reader = command.ExecuteReader();
                    if (!reader.Read()) continue;
                    row["CountIn"] = reader.GetInt32(0);
                    row["CountOut"] = reader.GetInt32(1);
                    counted.Add(row);
                }
            }
            context.Response.ContentType = "application/json";
            await context.Response.WriteAsync(new JObject { ["IsSuccessful"] = true, ["Data"] = counted }.ToString(Formatting.None));
        }

        private static async Task PostToCamera(HttpContext context)
        {
            var rows = JArray.Parse(await new StreamReader(context.Request.Body).ReadToEndAsync());
            context.Response.ContentType = "application/json";
            await context.Response.WriteAsync(new JObject { ["IsSuccessful"] = true, ["Data"] = rows.Count }.ToString(Formatting.None));
        }
    }
}
