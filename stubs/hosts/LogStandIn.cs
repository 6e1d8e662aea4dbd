// Stand-in for the logging services the program posts logs to (the logging module, the Operations log): POST /Log
// keeps each log with its logType (?logType= or ?LogType=) while it runs; GET /Log?logType= gives back those of a type.
// The logging module's (008 LoggingModule) POST /Logging/CreateKafkaLog?topic= and POST /api/v2/Logging/Log?type= keep
// theirs the same way, the topic or type standing for the logType.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Newtonsoft.Json.Linq;

namespace Stubs.Hosts
{
    public static class LogStandIn
    {
        private static readonly List<(string LogType, JToken Log)> Logs = new List<(string, JToken)>();

        public static void Map(IEndpointRouteBuilder endpoints)
        {
            endpoints.MapPost("/Log", Keep);
            endpoints.MapGet("/Log", List);
            endpoints.MapPost("/Logging/CreateKafkaLog", context => Keep(context, context.Request.Query["topic"]));
            endpoints.MapPost("/api/v2/Logging/Log", context => Keep(context, context.Request.Query["type"]));
        }

        private static Task Keep(HttpContext context)
        {
            return Keep(context, LogType(context));
        }

        private static async Task Keep(HttpContext context, string logType)
        {
            JToken log = JToken.Parse(await new StreamReader(context.Request.Body).ReadToEndAsync());
            lock (Logs)
            {
                Logs.Add((logType, log));
            }
            context.Response.ContentType = "application/json";
            await context.Response.WriteAsync("{\"status\":200}");
        }

        private static Task List(HttpContext context)
        {
            string logType = LogType(context);
            lock (Logs)
            {
                context.Response.ContentType = "application/json";
                return context.Response.WriteAsync(new JArray(Logs.Where(l => l.LogType == logType).Select(l => l.Log)).ToString());
            }
        }

        private static string LogType(HttpContext context)
        {
            return context.Request.Query.FirstOrDefault(q => q.Key.ToLower() == "logtype").Value.ToString();
        }
    }
}
