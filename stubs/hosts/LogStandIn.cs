// Stand-in for the logging services the program posts logs to (the logging module, the Operations log): POST /Log
// keeps each log with its logType (?logType= or ?LogType=) while it runs; GET /Log?logType= gives back those of a type.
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
        }

        private static async Task Keep(HttpContext context)
        {
            JToken log = JToken.Parse(await new StreamReader(context.Request.Body).ReadToEndAsync());
            lock (Logs)
            {
                Logs.Add((LogType(context), log));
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
