// Stands in for Argo CD's API server (none runs here), at the address of the SystemSettings row ArgoCDUrl
// (http://localhost:8901/argocd): POST /api/v1/session signs the user "admin" in (any password) and gives a bearer token;
// POST /api/v1/applications keeps the application it is sent (by metadata.name; the same name with another spec is
// refused with 400, as Argo CD does without upsert), GET /api/v1/applications and /api/v1/applications/{name} give
// them back. Kept in memory while it runs; nothing is deployed.
using System;
using System.Collections.Concurrent;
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
    public static class ArgoCdStandIn
    {
        private static readonly ConcurrentDictionary<string, bool> Tokens = new ConcurrentDictionary<string, bool>();
        private static readonly Dictionary<string, JObject> Applications = new Dictionary<string, JObject>();

        public static void Map(IEndpointRouteBuilder endpoints)
        {
            endpoints.MapPost("/argocd/api/v1/session", Session);
            endpoints.MapPost("/argocd/api/v1/applications", CreateApplication);
            endpoints.MapGet("/argocd/api/v1/applications", ListApplications);
            endpoints.MapGet("/argocd/api/v1/applications/{name}", GetApplication);
        }

        private static async Task Session(HttpContext context)
        {
            JObject body = await ReadJson(context);
            if (body == null || (string)body["username"] != "admin" || string.IsNullOrEmpty((string)body["password"]))
            {
                await Error(context, 401, "Invalid username or password");
                return;
            }
            // The token is a random string that is kept until the program stops and never expires;
            // Argo CD gives a signed JWT that does expire.
            string token = Guid.NewGuid().ToString("N");
            Tokens[token] = true;
            await Json(context, 200, new JObject { ["token"] = token });
        }

        private static async Task CreateApplication(HttpContext context)
        {
            if (!SignedIn(context))
            {
                await Error(context, 401, "no session information");
                return;
            }
            JObject application = await ReadJson(context);
            string name = (string)application?["metadata"]?["name"];
            // Only metadata.name and spec are checked. Argo CD also validates the spec (project,
            // source, destination) and fills in fields such as status and metadata.uid, which the
            // stored and returned application lacks.
            if (string.IsNullOrEmpty(name) || application["spec"] == null)
            {
                await Error(context, 400, "application metadata.name and spec are required");
                return;
            }
            lock (Applications)
            {
                if (Applications.TryGetValue(name, out JObject existing) && !JToken.DeepEquals(existing["spec"], application["spec"]))
                {
                    context.Response.StatusCode = 400;
                }
                else if (existing == null)
                {
                    Applications[name] = application;
                }
            }
            if (context.Response.StatusCode == 400)
            {
                await Error(context, 400, $"existing application spec is different, use upsert flag to force update (application {name})");
                return;
            }
            await Json(context, 200, application);
        }

        private static Task ListApplications(HttpContext context)
        {
            if (!SignedIn(context))
            {
                return Error(context, 401, "no session information");
            }
            lock (Applications)
            {
                return Json(context, 200, new JObject { ["items"] = new JArray(Applications.Values.ToArray()) });
            }
        }

        private static Task GetApplication(HttpContext context)
        {
            if (!SignedIn(context))
            {
                return Error(context, 401, "no session information");
            }
            lock (Applications)
            {
                return Applications.TryGetValue((string)context.Request.RouteValues["name"], out JObject application)
                    ? Json(context, 200, application)
                    : Error(context, 404, "applications.argoproj.io \"" + context.Request.RouteValues["name"] + "\" not found");
            }
        }

        private static bool SignedIn(HttpContext context)
        {
            string authorization = context.Request.Headers["Authorization"];
            return authorization != null && authorization.StartsWith("Bearer ") && Tokens.ContainsKey(authorization.Substring(7));
        }

        private static async Task<JObject> ReadJson(HttpContext context)
        {
            try
            {
                return JObject.Parse(await new StreamReader(context.Request.Body).ReadToEndAsync());
            }
            catch (Exception)
            {
                return null;
            }
        }

        private static Task Error(HttpContext context, int status, string message)
        {
            return Json(context, status, new JObject { ["error"] = message, ["message"] = message });
        }

        private static Task Json(HttpContext context, int status, JToken value)
        {
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            return context.Response.WriteAsync(value.ToString());
        }
    }
}
