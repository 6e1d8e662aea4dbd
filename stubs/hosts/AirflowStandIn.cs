// Stands in for Airflow's REST API (no Airflow runs here), at the address of the SystemSettings row AirflowDetails:
// the DAG runs that the program creates, lists and deletes (POST/GET /api/v1/dags/{dagId}/dagRuns,
// DELETE /api/v1/dags/{dagId}/dagRuns/{dagRunId}), kept while it runs. Basic sign-in as AIRFLOW_USER/AIRFLOW_PASSWORD
// (airflow/airflow unless set); a repeated run id or logical date of a DAG is refused with 409, as Airflow 2.2+ does.
// Nothing is executed.
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Stubs.Hosts
{
    public static partial class AirflowStandIn
    {
        // DAG id -> run id -> run
        private static readonly ConcurrentDictionary<string, ConcurrentDictionary<string, JObject>> Runs =
            new ConcurrentDictionary<string, ConcurrentDictionary<string, JObject>>();

        public static void Map(IEndpointRouteBuilder endpoints)
        {
            endpoints.MapPost("/api/v1/dags/{dagId}/dagRuns", CreateRun);
            endpoints.MapGet("/api/v1/dags/{dagId}/dagRuns", ListRuns);
            endpoints.MapDelete("/api/v1/dags/{dagId}/dagRuns/{dagRunId}", DeleteRun);
            MapDags(endpoints);
        }

        private static async Task CreateRun(HttpContext context)
        {
            if (!await SignedIn(context))
            {
                return;
            }
            // Nothing checks that the DAG exists, so a run is kept for any dagId, while Airflow
            // answers 404 for a DAG it does not know.
            string dagId = (string)context.Request.RouteValues["dagId"];
            JObject body;
            try
            {
                // Dates stay the text they were sent as, so that their fraction of a second is kept.
                body = JsonConvert.DeserializeObject<JObject>(await new StreamReader(context.Request.Body).ReadToEndAsync(),
                    new JsonSerializerSettings { DateParseHandling = DateParseHandling.None });
            }
            catch (JsonException exception)
            {
                await Problem(context, StatusCodes.Status400BadRequest, "Bad Request", exception.Message);
                return;
            }

            string dagRunId = body["dag_run_id"]?.ToString();
            string executionDate = (body["execution_date"] ?? body["logical_date"])?.ToString();
            if (string.IsNullOrEmpty(dagRunId))
            {
                dagRunId = "manual__" + DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.ffffffZ", CultureInfo.InvariantCulture);
            }
            DateTime logicalDate = DateTime.UtcNow;
            if (!string.IsNullOrEmpty(executionDate)
                && !DateTime.TryParse(executionDate, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out logicalDate))
            {
                await Problem(context, StatusCodes.Status400BadRequest, "Bad Request", "execution_date is not a date: " + executionDate);
                return;
            }

            // The run stays queued with no start or end date, since nothing picks it up; Airflow's
            // scheduler moves it on to running and then to success or failed.
            JObject run = new JObject
            {
                ["dag_id"] = dagId,
                ["dag_run_id"] = dagRunId,
                ["execution_date"] = logicalDate.ToString("yyyy-MM-ddTHH:mm:ss.ffffff+00:00", CultureInfo.InvariantCulture),
                ["logical_date"] = logicalDate.ToString("yyyy-MM-ddTHH:mm:ss.ffffff+00:00", CultureInfo.InvariantCulture),
                ["state"] = "queued",
                ["external_trigger"] = true,
                ["run_type"] = "manual",
                ["conf"] = body["conf"] as JObject ?? new JObject(),
                ["start_date"] = null,
                ["end_date"] = null
            };
            ConcurrentDictionary<string, JObject> dagRuns = Runs.GetOrAdd(dagId, _ => new ConcurrentDictionary<string, JObject>());
            // Airflow 2.2+ also refuses a second run of the DAG at the same logical date (its isoformat(sep=' ')).
            if (dagRuns.Values.Any(r => (string)r["logical_date"] == (string)run["logical_date"]))
            {
                await Problem(context, StatusCodes.Status409Conflict, "Conflict", $"DAGRun with DAG ID: '{dagId}' and DAGRun logical date: '{logicalDate.ToString("yyyy-MM-dd HH:mm:ss.ffffff+00:00", CultureInfo.InvariantCulture)}' already exists");
                return;
            }
            if (!dagRuns.TryAdd(dagRunId, run))
            {
                await Problem(context, StatusCodes.Status409Conflict, "Conflict", $"DAGRun with DAG ID: '{dagId}' and DAGRun ID: '{dagRunId}' already exists");
                return;
            }
            context.Response.ContentType = "application/json";
            await context.Response.WriteAsync(run.ToString(Formatting.None));
        }

        private static async Task ListRuns(HttpContext context)
        {
            if (!await SignedIn(context))
            {
                return;
            }
            string dagId = (string)context.Request.RouteValues["dagId"];
            // Every run of the DAG is returned at once because limit and offset in the query are
            // ignored, while Airflow pages the list, 100 runs at most by default.
            JObject[] runs = Runs.TryGetValue(dagId, out var dagRuns)
                ? dagRuns.Values.OrderBy(o => (string)o["execution_date"], StringComparer.Ordinal).ToArray()
                : new JObject[0];
            context.Response.ContentType = "application/json";
            await context.Response.WriteAsync(new JObject { ["dag_runs"] = new JArray(runs), ["total_entries"] = runs.Length }.ToString(Formatting.None));
        }

        private static async Task DeleteRun(HttpContext context)
        {
            if (!await SignedIn(context))
            {
                return;
            }
            string dagId = (string)context.Request.RouteValues["dagId"];
            string dagRunId = (string)context.Request.RouteValues["dagRunId"];
            if (!Runs.TryGetValue(dagId, out var dagRuns) || !dagRuns.TryRemove(dagRunId, out _))
            {
                await Problem(context, StatusCodes.Status404NotFound, "Not Found", $"DAGRun with DAG ID: '{dagId}' and DagRun ID: '{dagRunId}' not found");
                return;
            }
            context.Response.StatusCode = StatusCodes.Status204NoContent;
        }

        private static async Task<bool> SignedIn(HttpContext context)
        {
            string expected = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(
                (Environment.GetEnvironmentVariable("AIRFLOW_USER") ?? "airflow") + ":" + (Environment.GetEnvironmentVariable("AIRFLOW_PASSWORD") ?? "airflow")));
            if (context.Request.Headers["Authorization"].ToString() == expected)
            {
                return true;
            }
            await Problem(context, StatusCodes.Status401Unauthorized, "Unauthorized", "Invalid credentials");
            return false;
        }

        private static async Task Problem(HttpContext context, int status, string title, string detail)
        {
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/problem+json";
            await context.Response.WriteAsync(new JObject { ["status"] = status, ["title"] = title, ["detail"] = detail, ["type"] = "about:blank" }.ToString(Formatting.None));
        }
    }
}
