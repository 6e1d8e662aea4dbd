// Stand-in for the Airbyte config API (no Airbyte server here), under /airbyte/ on the hosts program: POST
// api/v1/jobs/get and api/v1/connections/get read the MariaDB database "airbyte" (stubs/hosts/airbyte.sql), behind
// basic authentication with Airbyte's default account (AIRBYTE_USERNAME / AIRBYTE_PASSWORD override it).
using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Stubs.Hosts
{
    public static class AirbyteHost
    {
        private static string ConnectionString =>
            Environment.GetEnvironmentVariable("AIRBYTE_STANDIN_DB") ?? "Server=127.0.0.1;Database=airbyte;Uid=dbuser;Pwd=DataManager-Sample-1";

        private static string Account =>
            (Environment.GetEnvironmentVariable("AIRBYTE_USERNAME") ?? "airbyte") + ":" + (Environment.GetEnvironmentVariable("AIRBYTE_PASSWORD") ?? "password");

        public static void Map(IEndpointRouteBuilder endpoints)
        {
            endpoints.MapPost("/airbyte/api/v1/jobs/get", GetJob);
            endpoints.MapPost("/airbyte/api/v1/connections/get", GetConnection);
        }

        private static bool Authorized(HttpContext context)
        {
            string header = context.Request.Headers["Authorization"].ToString();
            return header == "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(Account));
        }

        private static Task Answer(HttpContext context, int status, object body)
        {
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            return context.Response.WriteAsync(JsonConvert.SerializeObject(body));
        }

        private static async Task GetJob(HttpContext context)
        {
            if (!Authorized(context))
            {
                await Answer(context, 401, new { message = "Unauthorized" });
                return;
            }
            JObject body = JObject.Parse(await new StreamReader(context.Request.Body).ReadToEndAsync());
            using var connection = new MySqlConnection(ConnectionString);
            connection.Open();
            using var command = new MySqlCommand("SELECT Id, ConfigType, ConfigId, CreatedAt, UpdatedAt, Status FROM Jobs WHERE Id = @id", connection);
            command.Parameters.AddWithValue("@id", body["id"]?.ToObject<long>() ?? 0);
            using var reader = command.ExecuteReader();
            if (!reader.Read())
            {
                await Answer(context, 404, new { message = "Could not find configuration for JOB: " + body["id"] + ".", exceptionClassName = "io.airbyte.config.persistence.ConfigNotFoundException" });
                return;
            }
            // attempts is always empty here, whereas Airbyte's jobs/get lists each attempt of the
            // job.
            await Answer(context, 200, new
            {
                job = new
                {
                    id = reader.GetInt64(0),
                    configType = reader.GetString(1),
                    configId = reader.GetString(2),
                    createdAt = reader.GetInt64(3),
                    updatedAt = reader.GetInt64(4),
                    status = reader.GetString(5)
                },
                attempts = new object[0]
            });
        }

        private static async Task GetConnection(HttpContext context)
        {
            if (!Authorized(context))
            {
                await Answer(context, 401, new { message = "Unauthorized" });
                return;
            }
            JObject body = JObject.Parse(await new StreamReader(context.Request.Body).ReadToEndAsync());
            using var connection = new MySqlConnection(ConnectionString);
            connection.Open();
            using var command = new MySqlCommand("SELECT ConnectionId, Name, SourceId, DestinationId, Status, ScheduleType, NamespaceDefinition, Prefix, SyncCatalog FROM Connections WHERE ConnectionId = @id", connection);
            command.Parameters.AddWithValue("@id", body["connectionId"]?.ToString());
            using var reader = command.ExecuteReader();
            if (!reader.Read())
            {
                await Answer(context, 404, new { message = "Could not find configuration for STANDARD_SYNC: " + body["connectionId"] + ".", exceptionClassName = "io.airbyte.config.persistence.ConfigNotFoundException" });
                return;
            }
            // operationIds is always empty here, while Airbyte returns the ids of the operations
            // attached to the connection.
            await Answer(context, 200, new
            {
                connectionId = reader.GetString(0),
                name = reader.GetString(1),
                sourceId = reader.GetString(2),
                destinationId = reader.GetString(3),
                status = reader.GetString(4),
                scheduleType = reader.IsDBNull(5) ? null : reader.GetString(5),
                namespaceDefinition = reader.IsDBNull(6) ? null : reader.GetString(6),
                prefix = reader.IsDBNull(7) ? null : reader.GetString(7),
                syncCatalog = reader.IsDBNull(8) ? null : JToken.Parse(reader.GetString(8)),
                operationIds = new string[0]
            });
        }
    }
}
