// Stands in for the message gateways that MessageService sends through (none can be had here), at the addresses of the
// SystemSettings rows NovuUrl and RocketChatUrl: Novu's POST /novu/v1/events/trigger and Rocket.Chat's
// POST /rocketchat/api/v1/chat.postMessage. Each keeps what it was sent while it runs and answers as the gateway does;
// GET /novu/sent and GET /rocketchat/sent give back what was kept. A trigger without a name or recipients, or a post
// without a channel, is refused with 400.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Stubs.Hosts
{
    public static class MessageGatewayStandIn
    {
        private static readonly object Lock = new object();
        private static readonly List<JObject> NovuSent = new List<JObject>();
        private static readonly List<JObject> RocketChatSent = new List<JObject>();

        public static void Map(IEndpointRouteBuilder endpoints)
        {
            // No Authorization header is read here, whereas Novu refuses a trigger that does not
            // carry a valid API key.
            endpoints.MapPost("/novu/v1/events/trigger", NovuTrigger);
            endpoints.MapGet("/novu/sent", context => Sent(context, NovuSent));
            // The X-Auth-Token and X-User-Id headers are ignored here, whereas Rocket.Chat refuses
            // the call without them.
            endpoints.MapPost("/rocketchat/api/v1/chat.postMessage", RocketChatPost);
            endpoints.MapGet("/rocketchat/sent", context => Sent(context, RocketChatSent));
        }

        private static async Task NovuTrigger(HttpContext context)
        {
            JObject body = await Body(context);
            // Only a non-empty array is accepted as to, whereas Novu also takes a single
            // subscriber.
            if (body == null || string.IsNullOrEmpty((string)body["name"]) || !(body["to"] is JArray to) || to.Count == 0)
            {
                await Answer(context, 400, new JObject { ["statusCode"] = 400, ["message"] = "name and to are required" });
                return;
            }
            string transactionId = Guid.NewGuid().ToString();
            Keep(NovuSent, body, transactionId);
            await Answer(context, 201, new JObject { ["data"] = new JObject { ["acknowledged"] = true, ["status"] = "processed", ["transactionId"] = transactionId } });
        }

        private static async Task RocketChatPost(HttpContext context)
        {
            JObject body = await Body(context);
            // A post that names only a roomId is refused here, whereas Rocket.Chat accepts roomId
            // in place of channel.
            if (body == null || string.IsNullOrEmpty((string)body["channel"]))
            {
                await Answer(context, 400, new JObject { ["success"] = false, ["error"] = "[invalid-channel]" });
                return;
            }
            string messageId = Guid.NewGuid().ToString("N");
            Keep(RocketChatSent, body, messageId);
            await Answer(context, 200, new JObject { ["success"] = true, ["channel"] = body["channel"], ["message"] = new JObject { ["_id"] = messageId, ["msg"] = body["text"] } });
        }

        private static void Keep(List<JObject> sent, JObject body, string id)
        {
            lock (Lock)
            {
                sent.Add(new JObject { ["id"] = id, ["receivedUtc"] = DateTime.UtcNow, ["body"] = body });
            }
        }

        private static async Task Sent(HttpContext context, List<JObject> sent)
        {
            JArray list;
            lock (Lock)
            {
                list = new JArray(sent.Select(s => s.DeepClone()));
            }
            context.Response.ContentType = "application/json";
            await context.Response.WriteAsync(list.ToString(Formatting.None));
        }

        private static async Task<JObject> Body(HttpContext context)
        {
            try
            {
                return JObject.Parse(await new StreamReader(context.Request.Body).ReadToEndAsync());
            }
            catch (JsonException)
            {
                return null;
            }
        }

        private static async Task Answer(HttpContext context, int status, JObject body)
        {
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            await context.Response.WriteAsync(body.ToString(Formatting.None));
        }
    }
}
