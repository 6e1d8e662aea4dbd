// Stands in for the ERP (Odoo) web API bridge, which cannot be had here: GET /api/odoo/GetJobRoleDetails answers the
// workers of a job role (the tuners of the verification team) from the MariaDB database "odoo" (stubs/hosts/odoo.sql),
// reached by the program through Config.json's OdooWebAPIUrl.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;

namespace Stubs.Hosts
{
    public static class Odoo
    {
        private static string ConnectionString =>
            Environment.GetEnvironmentVariable("ODOO_STANDIN_DB") ?? "Server=127.0.0.1;Database=odoo;Uid=dbuser;Pwd=DataManager-Sample-1";

        public static void Map(IEndpointRouteBuilder endpoints)
        {
            endpoints.MapGet("/api/odoo/GetJobRoleDetails", GetJobRoleDetails);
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
    }
}
