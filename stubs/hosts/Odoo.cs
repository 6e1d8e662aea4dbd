// Stands in for the ERP (Odoo) web API bridge, which cannot be had here: GET /api/odoo/GetJobRoleDetails answers the
// workers of a job role (the tuners of the verification team) from the MariaDB database "odoo" (stubs/hosts/odoo.sql),
// reached by the program through Config.json's OdooWebAPIUrl. For the production line (stubs/hosts/odoo-production.sql),
// each answered as {Status, Error, Data}: GET /api/odoo/GetManufacturingBomList (the bill of materials of a
// manufacturing order of a product code, with each line's attributes), GET
// /api/odoo/GetProductDetailWithManufacturingOrder (the variants of the product an order makes), POST
// /api/odoo/CheckDeviceReadyStock (the stock rows of the posted serials, only those in ready stock with
// filterReadyStock=true) and POST /api/odoo/UpsertDeviceSerial (keeps each posted stock event on its serial).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Stubs.Hosts
{
    public static class Odoo
    {
        private static string ConnectionString =>
            Environment.GetEnvironmentVariable("ODOO_STANDIN_DB") ?? "Server=127.0.0.1;Database=odoo;Uid=dbuser;Pwd=DataManager-Sample-1";

        public static void Map(IEndpointRouteBuilder endpoints)
        {
            endpoints.MapGet("/api/odoo/GetJobRoleDetails", GetJobRoleDetails);
            endpoints.MapGet("/api/odoo/GetManufacturingBomList", GetManufacturingBomList);
            endpoints.MapGet("/api/odoo/GetProductDetailWithManufacturingOrder", GetProductDetailWithManufacturingOrder);
            endpoints.MapPost("/api/odoo/CheckDeviceReadyStock", CheckDeviceReadyStock);
            endpoints.MapPost("/api/odoo/UpsertDeviceSerial", UpsertDeviceSerial);
        }

        /// <summary>
        /// The workers of job jobId in department departmentId; managers only with includeManagers, inactive ones only
        /// without activeOnly.
        /// </summary>
        private static async Task GetJobRoleDetails(HttpContext context)
        {
            var query = context.Request.Query;
            if (!int.TryParse(query["jobId"], out int jobId) || !int.TryParse(query["departmentId"], out int departmentId))
            {
                context.Response.StatusCode = StatusCodes.Status400BadRequest;
                await context.Response.WriteAsync("jobId and departmentId are required");
                return;
            }
            bool.TryParse(query["includeManagers"], out bool includeManagers);
            bool activeOnly = !bool.TryParse(query["activeOnly"], out bool active) || active;
            var workers = new List<object>();
            using (var connection = new MySqlConnection(ConnectionString))
            {
                connection.Open();
                using var command = new MySqlCommand(
                    "SELECT OdooUserId, Name, Target FROM JobRoleEmployees WHERE JobId = @jobId AND DepartmentId = @departmentId" +
                    " AND (@includeManagers OR IsManager = 0) AND (NOT @activeOnly OR Active = 1) ORDER BY Name", connection);
                command.Parameters.AddWithValue("@jobId", jobId);
                command.Parameters.AddWithValue("@departmentId", departmentId);
                command.Parameters.AddWithValue("@includeManagers", includeManagers);
                command.Parameters.AddWithValue("@activeOnly", activeOnly);
                using var reader = command.ExecuteReader();
                while (reader.Read())
                {
                    workers.Add(new { OdooUserId = reader.GetInt64(0), Name = reader.GetString(1), Target = reader.GetInt32(2) });
                }
            }
            context.Response.ContentType = "application/json";
            await context.Response.WriteAsync(JsonConvert.SerializeObject(workers));
        }

        /// <summary>
        /// The bill of materials of the manufacturing order (manufacturingorder) when it makes the product code
        /// (manufacturingProductCode): each line with its component's Attributes and its product's ProductAttributes.
        /// </summary>
        private static async Task GetManufacturingBomList(HttpContext context)
        {
            string order = context.Request.Query["manufacturingorder"];
            string productCode = context.Request.Query["manufacturingProductCode"];
            var lines = new List<JObject>();
            using (var connection = new MySqlConnection(ConnectionString))
            {
                connection.Open();
                using (var command = new MySqlCommand("SELECT COUNT(*) FROM ManufacturingOrders WHERE Name = @order AND ManufacturingProductCode = @code", connection))
                {
                    command.Parameters.AddWithValue("@order", order ?? "");
                    command.Parameters.AddWithValue("@code", productCode ?? "");
                    if (Convert.ToInt64(command.ExecuteScalar()) == 0)
                    {
                        await Answer(context, 404, "Manufacturing order " + order + " of " + productCode + " not found", null);
                        return;
                    }
                }
                using (var command = new MySqlCommand(
                    "SELECT Id, ProductId, ProductName, ComponentType, ComponentName, Variant, Quantity, Prefix, IsRefurbishment" +
                    " FROM BomLines WHERE ManufacturingOrderName = @order ORDER BY Id", connection))
                {
                    command.Parameters.AddWithValue("@order", order);
                    using var reader = command.ExecuteReader();
                    while (reader.Read())
                    {
                        lines.Add(new JObject
                        {
                            ["Id"] = reader.GetInt64(0),
                            ["ProductId"] = reader.GetInt64(1),
                            ["ProductName"] = reader.IsDBNull(2) ? null : reader.GetString(2),
                            ["ComponentType"] = reader.GetInt32(3),
                            ["ComponentName"] = reader.IsDBNull(4) ? null : reader.GetString(4),
                            ["Variant"] = reader.IsDBNull(5) ? null : reader.GetString(5),
                            ["Quantity"] = reader.GetFloat(6),
                            ["Prefix"] = reader.IsDBNull(7) ? null : reader.GetString(7),
                            ["IsRefurbishment"] = reader.GetBoolean(8),
                            ["Attributes"] = new JArray(),
                            ["ProductAttributes"] = new JArray(),
                        });
                    }
                }
                using (var command = new MySqlCommand(
                    "SELECT a.BomLineId, a.IsProductAttribute, a.Id, a.Name, a.AttributeTitle, a.ProductId FROM BomLineAttributes a" +
                    " JOIN BomLines l ON l.Id = a.BomLineId WHERE l.ManufacturingOrderName = @order ORDER BY a.Id", connection))
                {
                    command.Parameters.AddWithValue("@order", order);
                    using var reader = command.ExecuteReader();
                    while (reader.Read())
                    {
                        JObject line = lines.First(l => (long)l["Id"] == reader.GetInt64(0));
                        ((JArray)line[reader.GetBoolean(1) ? "ProductAttributes" : "Attributes"]).Add(new JObject
                        {
                            ["ID"] = reader.GetInt64(2),
                            ["Name"] = reader.IsDBNull(3) ? null : reader.GetString(3),
                            ["AttributeTitle"] = reader.GetString(4),
                            ["ProductId"] = reader.GetInt64(5),
                        });
                    }
                }
            }
            lines.ForEach(l => l.Remove("Id"));
            await Answer(context, 200, "", new JArray(lines));
        }

        /// <summary>
        /// The variants of the product that the manufacturing order (manufacturingOrder) makes; ProductType is left out
        /// where the ERP has none.
        /// </summary>
        private static async Task GetProductDetailWithManufacturingOrder(HttpContext context)
        {
            string order = context.Request.Query["manufacturingOrder"];
            var variants = new JArray();
            using (var connection = new MySqlConnection(ConnectionString))
            {
                connection.Open();
                using var command = new MySqlCommand(
                    "SELECT o.Name, v.Id, v.Variant, v.Prefix, v.CharacterCount, v.AfterPrefixCount, v.ProductVariantName, v.ProductType" +
                    " FROM ManufacturingOrders o LEFT JOIN ProductVariants v ON v.ProductName = o.ProductName WHERE o.Name = @order", connection);
                command.Parameters.AddWithValue("@order", order ?? "");
                bool found = false;
                using var reader = command.ExecuteReader();
                while (reader.Read())
                {
                    found = true;
                    if (reader.IsDBNull(1)) continue;
                    var variant = new JObject
                    {
                        ["ID"] = reader.GetInt64(1),
                        ["Variant"] = reader.IsDBNull(2) ? null : reader.GetString(2),
                        ["Prefix"] = reader.IsDBNull(3) ? null : reader.GetString(3),
                        ["CharacterCount"] = reader.GetInt32(4),
                        ["AfterPrefixCount"] = reader.GetInt32(5),
                        ["ProductVariantName"] = reader.IsDBNull(6) ? null : reader.GetString(6),
                    };
                    if (!reader.IsDBNull(7)) variant["ProductType"] = reader.GetInt32(7);
                    variants.Add(variant);
                }
                if (!found)
                {
                    await Answer(context, 404, "Manufacturing order " + order + " not found", null);
                    return;
                }
            }
            await Answer(context, 200, "", variants);
        }

        /// <summary>
        /// The stock rows of the posted serials (a JSON array of strings); with filterReadyStock=true only those in
        /// ready stock.
        /// </summary>
        private static async Task CheckDeviceReadyStock(HttpContext context)
        {
            List<string> serials = JsonConvert.DeserializeObject<List<string>>(await new StreamReader(context.Request.Body).ReadToEndAsync()) ?? new List<string>();
            bool.TryParse(context.Request.Query["filterReadyStock"], out bool filterReadyStock);
            var rows = new JArray();
            using (var connection = new MySqlConnection(ConnectionString))
            {
                connection.Open();
                foreach (string serial in serials)
                {
                    using var command = new MySqlCommand(
                        "SELECT Serial, ManufacturingCode, Warehouse, ReadyStock, DeviceIsDead FROM DeviceStock" +
                        " WHERE Serial = @serial AND (NOT @filter OR ReadyStock = 1)", connection);
                    command.Parameters.AddWithValue("@serial", serial);
                    command.Parameters.AddWithValue("@filter", filterReadyStock);
                    using var reader = command.ExecuteReader();
                    while (reader.Read())
                    {
                        rows.Add(new JObject
                        {
                            ["Serial"] = reader.GetString(0),
                            ["ManufacturingCode"] = reader.IsDBNull(1) ? null : reader.GetString(1),
                            ["Warehouse"] = reader.IsDBNull(2) ? null : reader.GetString(2),
                            ["ReadyStock"] = reader.GetBoolean(3),
                            ["DeviceIsDead"] = reader.GetBoolean(4),
                        });
                    }
                }
            }
            await Answer(context, 200, "", rows);
        }

        /// <summary>
        /// Keeps each posted stock event (the ActionLogViewModel list) as the latest state of its serial; a missing
        /// manufacturing code keeps the one known.
        /// </summary>
        private static async Task UpsertDeviceSerial(HttpContext context)
        {
            JArray events = JArray.Parse(await new StreamReader(context.Request.Body).ReadToEndAsync());
            using (var connection = new MySqlConnection(ConnectionString))
            {
                connection.Open();
                foreach (JObject stockEvent in events.OfType<JObject>())
                {
                    if (string.IsNullOrEmpty((string)stockEvent["Serial"]))
                    {
                        await Answer(context, 400, "Serial is required", null);
                        return;
                    }
                    using var command = new MySqlCommand(
                        "INSERT INTO DeviceStock (Serial, ManufacturingCode, Warehouse, PartnerId, PickingNo, Event, EventTypeId, EventDateTime, ReadyStock, DeviceIsDead)" +
                        " VALUES (@serial, @code, @warehouse, @partner, @picking, @event, @eventType, @time, @ready, @dead)" +
                        " ON DUPLICATE KEY UPDATE ManufacturingCode = COALESCE(VALUES(ManufacturingCode), ManufacturingCode), Warehouse = VALUES(Warehouse)," +
                        " PartnerId = VALUES(PartnerId), PickingNo = VALUES(PickingNo), Event = VALUES(Event), EventTypeId = VALUES(EventTypeId)," +
                        " EventDateTime = VALUES(EventDateTime), ReadyStock = VALUES(ReadyStock), DeviceIsDead = VALUES(DeviceIsDead)", connection);
                    command.Parameters.AddWithValue("@serial", (string)stockEvent["Serial"]);
                    command.Parameters.AddWithValue("@code", (string)stockEvent["ManufacturingCode"]);
                    command.Parameters.AddWithValue("@warehouse", (string)stockEvent["Warehouse"]);
                    command.Parameters.AddWithValue("@partner", (long?)stockEvent["PartnerId"] ?? 0);
                    command.Parameters.AddWithValue("@picking", (string)stockEvent["PickingNo"]);
                    command.Parameters.AddWithValue("@event", (string)stockEvent["Event"]);
                    command.Parameters.AddWithValue("@eventType", (int?)stockEvent["EventTypeId"] ?? 0);
                    DateTime time = (DateTime?)stockEvent["EventDateTime"] ?? DateTime.MinValue;
                    command.Parameters.AddWithValue("@time", time.Year < 1000 ? DateTime.UtcNow : time);
                    command.Parameters.AddWithValue("@ready", (bool?)stockEvent["ReadyStock"] ?? false);
                    command.Parameters.AddWithValue("@dead", (bool?)stockEvent["DeviceIsDead"] ?? false);
                    command.ExecuteNonQuery();
                }
            }
            await Answer(context, 200, "", events.Count);
        }

        private static Task Answer(HttpContext context, int status, string error, JToken data)
        {
            context.Response.ContentType = "application/json";
            return context.Response.WriteAsync(new JObject { ["Status"] = status, ["Error"] = error, ["Data"] = data }.ToString(Formatting.None));
        }
    }
}
