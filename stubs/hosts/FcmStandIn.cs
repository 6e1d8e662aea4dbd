// Stands in for Firebase Cloud Messaging's legacy HTTP send API (not reachable from here), at Config.json's FCMUrl
// (http://localhost:8901/fcm/send): POST /fcm/send with "Authorization: key=<server key>" and a JSON body naming "to" (a
// device token or /topics/<topic>) keeps the message while it runs and answers as FCM does (message_id for a topic,
// multicast_id and results for a device). No key gives 401, no "to" 400. GET /fcm/messages?to= gives back the kept
// messages (all without ?to=), each with its key and sender headers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Newtonsoft.Json.Linq;

namespace Stubs.Hosts
{
    public static class FcmStandIn
    {
        private static readonly List<JObject> Messages = new List<JObject>();
        private static long lastId = 1000;

        public static void Map(IEndpointRouteBuilder endpoints)
        {
            endpoints.MapPost("/fcm/send", Send);
            endpoints.MapGet("/fcm/messages", List);
        }

        private static async Task Send(HttpContext context)
        {
            string authorization = context.Request.Headers["Authorization"];
            if (authorization == null || !authorization.StartsWith("key=") || authorization.Length == 4)
            {
                context.Response.StatusCode = 401;
                await context.Response.WriteAsync("<HTML><TITLE>The request was missing an Authentication Key.</TITLE></HTML>");
                return;
            }
            JObject body;
            try
            {
                body = JObject.Parse(await new StreamReader(context.Request.Body).ReadToEndAsync());
            }
            catch (Exception)
            {
                body = null;
            }
            string to = (string)body?["to"];
            if (string.IsNullOrEmpty(to))
            {
                context.Response.StatusCode = 400;
                await context.Response.WriteAsync("Request is missing the \"to\" field");
                return;
            }
            long id = Interlocked.Increment(ref lastId);
            lock (Messages)
            {
                Messages.Add(new JObject
                {
                    ["key"] = authorization.Substring(4),
                    ["sender"] = (string)context.Request.Headers["Sender"],
                    ["body"] = body
                });
            }
            context.Response.ContentType = "application/json";
            await context.Response.WriteAsync((to.StartsWith("/topics/")
                ? new JObject { ["message_id"] = id }
                : new JObject
                {
                    ["multicast_id"] = id,
                    ["success"] = 1,
                    ["failure"] = 0,
                    ["canonical_ids"] = 0,
                    ["results"] = new JArray(new JObject { ["message_id"] = "0:" + id })
                }).ToString());
        }

        private static Task List(HttpContext context)
        {
            string to = context.Request.Query["to"];
            lock (Messages)
            {
                context.Response.ContentType = "application/json";
                return context.Response.WriteAsync(new JArray(Messages.Where(m => string.IsNullOrEmpty(to) || (string)m["body"]["to"] == to)).ToString());
            }
        }
    }
}
