// Stands in for Airflow's REST API (no Airflow runs here), at the address of the SystemSettings row AirflowDetails:
// the DAG runs that the program creates, lists and deletes (POST/GET /api/v1/dags/{dagId}/dagRuns,
// DELETE /api/v1/dags/{dagId}/dagRuns/{dagRunId}), kept while it runs. Basic sign-in as AIRFLOW_USER/AIRFLOW_PASSWORD
// (airflow/airflow unless set). As Airflow 2.2+ does, a second run of a DAG with the same logical date or the same run
// id is refused with 409 Conflict, and a missing run with 404. Nothing is executed.
using System;
using System.Collections.Generic;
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
    public static class AirflowStandIn
    {
        private static readonly object Lock = new object();
        // DAG id -> the DAG's runs, in the order they were created
        private static readonly Dictionary<string, List<JObject>> Runs = new Dictionary<string, List<JObject>>();

        public static void Map(IEndpointRouteBuilder endpoints)
        {
            endpoints.MapPost("/api/v1/dags/{dagId}/dagRuns", CreateRun);
            endpoints.MapGet("/api/v1/dags/{dagId}/dagRuns", ListRuns);
            endpoints.MapDelete("/api/v1/dags/{dagId}/dagRuns/{dagRunId}", DeleteRun);
        }

        private static async Task CreateRun(HttpContext context)
        {
            if (!await SignedIn(context))
            {
                return;
            }
            string dagId = (string)context.Request.RouteValues["dagId"];
            JObject body;
            try
            {
                body = JObject.Parse(await new StreamReader(context.Request.Body).ReadToEndAsync());
            }
            catch (JsonException exception)
            {
                await Problem(context, StatusCodes.Status400BadRequest, "Bad Request", exception.Message);
                return;
            }

            DateTimeOffset logicalDate = DateTimeOffset.UtcNow;
            string givenDate = (body["logical_date"] ?? body["execution_date"])?.ToString(Formatting.None).Trim('"');
            if (!string.IsNullOrEmpty(givenDate)
                && !DateTimeOffset.TryParse(givenDate, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out logicalDate))
            {
                await Problem(context, StatusCodes.Status400BadRequest, "Bad Request", "logical_date is not a date: " + givenDate);
                return;
            }
            logicalDate = logicalDate.ToUniversalTime();
            // Airflow's isoformat(sep=' '): microseconds only when there are any.
            string isoDate = logicalDate.ToString(logicalDate.Ticks % TimeSpan.TicksPerSecond == 0 ? "yyyy-MM-dd HH:mm:ss" : "yyyy-MM-dd HH:mm:ss.ffffff", CultureInfo.InvariantCulture) + "+00:00";
            string dagRunId = body["dag_run_id"]?.ToString() ?? "manual__" + logicalDate.ToString("yyyy-MM-ddTHH:mm:ss.ffffff+00:00", CultureInfo.InvariantCulture);

            JObject run;
            lock (Lock)
            {
                if (!Runs.TryGetValue(dagId, out List<JObject> dagRuns))
                {
                    Runs[dagId] = dagRuns = new List<JObject>();
                }
                JObject existing = dagRuns.FirstOrDefault(r => (string)r["dag_run_id"] == dagRunId || (string)r["_logical_date"] == isoDate);
                if (existing == null)
                {
                    run = new JObject
                    {
                        ["dag_id"] = dagId,
                        ["dag_run_id"] = dagRunId,
                        ["logical_date"] = logicalDate.ToString("yyyy-MM-ddTHH:mm:ss.ffffff+00:00", CultureInfo.InvariantCulture),
                        ["execution_date"] = logicalDate.ToString("yyyy-MM-ddTHH:mm:ss.ffffff+00:00", CultureInfo.InvariantCulture),
                        ["state"] = "queued",
                        ["external_trigger"] = true,
                        ["conf"] = body["conf"] as JObject ?? new JObject(),
                        ["_logical_date"] = isoDate,
                    };
                    dagRuns.Add(run);
                }
                else
                {
                    run = null;
                    string detail = (string)existing["_logical_date"] == isoDate
                        ? $"DAGRun with DAG ID: '{dagId}' and DAGRun logical date: '{isoDate}' already exists"
                        : $"DAGRun with DAG ID: '{dagId}' and DAGRun ID: '{dagRunId}' already exists";
                    body = new JObject { ["detail"] = detail };
                }
            }
            if (run == null)
            {
                await Problem(context, StatusCodes.Status409Conflict, "Conflict", (string)body["detail"]);
                return;
            }
            await Json(context, Visible(run));
        }

        private static async Task ListRuns(HttpContext context)
        {
            if (!await SignedIn(context))
            {
                return;
            }
            string dagId = (string)context.Request.RouteValues["dagId"];
            JArray runs;
            lock (Lock)
            {
                runs = new JArray(Runs.TryGetValue(dagId, out List<JObject> dagRuns) ? dagRuns.Select(Visible) : Enumerable.Empty<JObject>());
            }
            await Json(context, new JObject { ["dag_runs"] = runs, ["total_entries"] = runs.Count });
        }

        private static async Task DeleteRun(HttpContext context)
        {
            if (!await SignedIn(context))
            {
                return;
            }
            string dagId = (string)context.Request.RouteValues["dagId"];
            string dagRunId = (string)context.Request.RouteValues["dagRunId"];
            int removed;
            lock (Lock)
            {
                removed = Runs.TryGetValue(dagId, out List<JObject> dagRuns) ? dagRuns.RemoveAll(r => (string)r["dag_run_id"] == dagRunId) : 0;
            }
            if (removed == 0)
            {
                await Problem(context, StatusCodes.Status404NotFound, "Not Found", $"DAGRun with DAG ID: '{dagId}' and DagRun ID: '{dagRunId}' not found");
                return;
            }
            context.Response.StatusCode = StatusCodes.Status204NoContent;
        }

        private static JObject Visible(JObject run)
        {
            var copy = (JObject)run.DeepClone();
            copy.Remove("_logical_date");
            return copy;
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

        private static async Task Json(HttpContext context, JObject body)
        {
            context.Response.ContentType = "application/json";
            await context.Response.WriteAsync(body.ToString(Formatting.None));
        }

        private static async Task Problem(HttpContext context, int status, string title, string detail)
        {
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/problem+json";
            await context.Response.WriteAsync(new JObject { ["status"] = status, ["title"] = title, ["detail"] = detail, ["type"] = "about:blank" }.ToString(Formatting.None));
        }
    }
}
