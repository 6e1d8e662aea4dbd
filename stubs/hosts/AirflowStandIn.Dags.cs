// Stands in for Airflow's DAGs (no Airflow runs here): like Airflow's scheduler, it reads the DAG files of its DAG folder
// (AIRFLOW__CORE__DAGS_FOLDER, /tmp/airflow-dags unless set), each DAG known by the dag_id its file names, and serves
// GET/PATCH (is_paused)/DELETE /api/v1/dags/{dagId}. A new DAG starts paused, as Airflow's dags_are_paused_at_creation
// does, unless its file says is_paused_upon_creation=False; a DAG whose file is gone stays known, inactive, until it is
// deleted, and one deleted while its file is still there comes back at the next read. Nothing is executed.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Text.RegularExpressions;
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
        // DAG id -> DAG
        private static readonly ConcurrentDictionary<string, JObject> Dags = new ConcurrentDictionary<string, JObject>();
        private static readonly object DagGate = new object();

        private static string DagsFolder => Environment.GetEnvironmentVariable("AIRFLOW__CORE__DAGS_FOLDER") ?? "/tmp/airflow-dags";

        private static void MapDags(IEndpointRouteBuilder endpoints)
        {
            endpoints.MapGet("/api/v1/dags/{dagId}", GetDag);
            endpoints.MapMethods("/api/v1/dags/{dagId}", new[] { "PATCH" }, PatchDag);
            endpoints.MapDelete("/api/v1/dags/{dagId}", DeleteDag);
        }

        /// <summary>
        /// Reads the DAG folder: the DAGs its files define, and which of the known ones still have a file.
        /// </summary>
        private static void ReadDagFolder()
        {
            lock (DagGate)
            {
                foreach (JObject dag in Dags.Values)
                {
                    dag["is_active"] = false;
                }
                if (!Directory.Exists(DagsFolder))
                {
                    return;
                }
                foreach (string file in Directory.GetFiles(DagsFolder, "*.py"))
                {
                    string text = File.ReadAllText(file);
                    // The DAG id is the first dag_id literal found by text match, without running
                    // the file; Airflow imports each file, so a file that defines several DAGs, or
                    // builds its dag_id at run time, gives one DAG or none here where Airflow
                    // would find them all.
                    Match dagId = Regex.Match(text, @"dag_id\s*=\s*[""']([^""']+)[""']");
                    if (!dagId.Success)
                    {
                        continue;
                    }
                    Match description = Regex.Match(text, @"description\s*=\s*[""']([^""']*)[""']");
                    JObject dag = Dags.GetOrAdd(dagId.Groups[1].Value, id => new JObject
                    {
                        ["dag_id"] = id,
                        ["is_paused"] = !Regex.IsMatch(text, @"is_paused_upon_creation\s*=\s*False"),
                    });
                    dag["is_active"] = true;
                    dag["fileloc"] = file;
                    dag["description"] = description.Success ? description.Groups[1].Value : null;
                }
            }
        }

        private static async Task GetDag(HttpContext context)
        {
            if (!await SignedIn(context))
            {
                return;
            }
            ReadDagFolder();
            string dagId = (string)context.Request.RouteValues["dagId"];
            if (!Dags.TryGetValue(dagId, out JObject dag))
            {
                await DagNotFound(context, dagId);
                return;
            }
            // The answer has only dag_id, is_paused, is_active, fileloc and description; Airflow's
            // DAG object also carries fields such as owners, tags and the schedule.
            await Answer(context, dag);
        }

        private static async Task PatchDag(HttpContext context)
        {
            if (!await SignedIn(context))
            {
                return;
            }
            ReadDagFolder();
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
            string updateMask = context.Request.Query["update_mask"].ToString();
            if (updateMask != "" && updateMask != "is_paused")
            {
                await Problem(context, StatusCodes.Status400BadRequest, "Bad Request", "Only `is_paused` field can be updated through the REST API");
                return;
            }
            if (body["is_paused"]?.Type != JTokenType.Boolean)
            {
                await Problem(context, StatusCodes.Status400BadRequest, "Bad Request", "{'is_paused': ['Not a valid boolean.']}");
                return;
            }
            if (!Dags.TryGetValue(dagId, out JObject dag))
            {
                await DagNotFound(context, dagId);
                return;
            }
            lock (DagGate)
            {
                dag["is_paused"] = body["is_paused"];
            }
            await Answer(context, dag);
        }

        private static async Task DeleteDag(HttpContext context)
        {
            if (!await SignedIn(context))
            {
                return;
            }
            ReadDagFolder();
            string dagId = (string)context.Request.RouteValues["dagId"];
            if (!Dags.TryRemove(dagId, out _))
            {
                await DagNotFound(context, dagId);
                return;
            }
            Runs.TryRemove(dagId, out _);
            context.Response.StatusCode = StatusCodes.Status204NoContent;
        }

        private static Task DagNotFound(HttpContext context, string dagId)
        {
            return Problem(context, StatusCodes.Status404NotFound, "DAG not found", $"Dag with id: '{dagId}' not found");
        }

        private static Task Answer(HttpContext context, JObject body)
        {
            context.Response.ContentType = "application/json";
            return context.Response.WriteAsync(body.ToString(Formatting.None));
        }
    }
}
