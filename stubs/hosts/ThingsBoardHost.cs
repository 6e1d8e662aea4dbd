// Stand-in for the ThingsBoard IoT platform's REST API (no ThingsBoard server here), under /thingsboard/ on the hosts
// program: tenant login (POST api/auth/login, one tenant account), assets and devices (create, find by name), server-scope
// attributes, and relations (create, list by end, delete all of one entity). State is kept in memory while the hosts
// program runs. Names are unique per kind, as on the platform; a relation sent without a type gets the platform's
// common type "Contains".
using System;
using System.Collections.Concurrent;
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
    public static partial class ThingsBoardHost
    {
        private const string Prefix = "/thingsboard/api/";

        /// <summary>
        /// The tenant account: ThingsBoard's sample tenant, with the password the program sends outside staging
        /// (TB_TENANT_PASSWORD overrides it).
        /// </summary>
        private static string TenantUser => "tenant@thingsboard.org";
        private static string TenantPassword => Environment.GetEnvironmentVariable("TB_TENANT_PASSWORD") ?? "<TB_TENANT_PASSWORD>";

        private static readonly ConcurrentDictionary<string, bool> Tokens = new ConcurrentDictionary<string, bool>();
        private static readonly ConcurrentDictionary<string, JObject> Entities = new ConcurrentDictionary<string, JObject>();
        private static readonly ConcurrentDictionary<string, JObject> Attributes = new ConcurrentDictionary<string, JObject>();
        private static readonly List<JObject> Relations = new List<JObject>();
        private static readonly object Gate = new object();

        public static void Map(IEndpointRouteBuilder endpoints)
        {
            endpoints.MapPost(Prefix + "auth/login", Login);
            endpoints.MapPost(Prefix + "asset", context => Create(context, "ASSET"));
            endpoints.MapPost(Prefix + "device", context => Create(context, "DEVICE"));
            endpoints.MapGet(Prefix + "tenant/assets", context => FindByName(context, "ASSET", "assetName"));
            endpoints.MapGet(Prefix + "tenant/devices", context => FindByName(context, "DEVICE", "deviceName"));
            endpoints.MapPost(Prefix + "plugins/telemetry/{entityType}/{entityId}/SERVER_SCOPE", SaveAttributes);
            endpoints.MapGet(Prefix + "plugins/telemetry/{entityType}/{entityId}/values/attributes/SERVER_SCOPE", GetAttributes);
            endpoints.MapPost(Prefix + "relation", SaveRelation);
            endpoints.MapGet(Prefix + "relations", FindRelations);
            endpoints.MapDelete(Prefix + "relations", DeleteRelations);
            MapRuleChains(endpoints);
        }

        private static Task Answer(HttpContext context, int status, object body)
        {
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            return context.Response.WriteAsync(body is JToken token ? token.ToString(Formatting.None) : JsonConvert.SerializeObject(body));
        }

        private static Task Error(HttpContext context, int status, string message, int errorCode)
        {
            return Answer(context, status, new { status, message, errorCode, timestamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() });
        }

        private static bool Authorized(HttpContext context)
        {
            string header = context.Request.Headers["X-Authorization"].ToString();
            return header.StartsWith("Bearer ") && Tokens.ContainsKey(header.Substring(7));
        }

        private static async Task<JObject> Body(HttpContext context)
        {
            string text = await new StreamReader(context.Request.Body).ReadToEndAsync();
            try
            {
                return string.IsNullOrWhiteSpace(text) ? null : JObject.Parse(text);
            }
            catch (JsonReaderException)
            {
                return null;
            }
        }

        private static async Task Login(HttpContext context)
        {
            JObject body = await Body(context);
            if (body?["username"]?.ToString() != TenantUser || body?["password"]?.ToString() != TenantPassword)
            {
                await Error(context, 401, "Invalid username or password", 10);
                return;
            }
            // The token is a random hex GUID that stays valid until the hosts program stops,
            // unlike ThingsBoard, which issues a signed JWT that expires.
            string token = Guid.NewGuid().ToString("N");
            Tokens[token] = true;
            await Answer(context, 200, new { token, refreshToken = Guid.NewGuid().ToString("N") });
        }

        private static async Task Create(HttpContext context, string entityType)
        {
            if (!Authorized(context))
            {
                await Error(context, 401, "Authentication failed", 10);
                return;
            }
            JObject body = await Body(context) ?? new JObject();
            string name = body["name"]?.ToString();
            if (string.IsNullOrEmpty(name))
            {
                await Error(context, 400, (entityType == "ASSET" ? "Asset" : "Device") + " name should be specified!", 31);
                return;
            }
            JObject entity;
            lock (Gate)
            {
                if (Entities.Values.Any(e => e["id"]["entityType"].ToString() == entityType && e["name"].ToString() == name))
                {
                    entity = null;
                }
                else
                {
                    // A new id is made even when the body carries one, unlike ThingsBoard, where
                    // posting an asset or device with an existing id updates that entity instead
                    // of creating another.
                    string id = Guid.NewGuid().ToString();
                    entity = new JObject
                    {
                        ["id"] = new JObject { ["entityType"] = entityType, ["id"] = id },
                        ["createdTime"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
                        ["name"] = name,
                        ["type"] = body["type"]?.ToString() ?? "default",
                        ["label"] = body["label"]
                    };
                    if (entityType == "DEVICE")
                    {
                        entity["accessToken"] = context.Request.Query["accessToken"].ToString();
                    }
                    Entities[id] = entity;
                }
            }
            if (entity == null)
            {
                await Error(context, 400, (entityType == "ASSET" ? "Asset" : "Device") + " with such name already exists!", 31);
                return;
            }
            await Answer(context, 200, entity);
        }

        private static async Task FindByName(HttpContext context, string entityType, string parameter)
        {
            if (!Authorized(context))
            {
                await Error(context, 401, "Authentication failed", 10);
                return;
            }
            string name = context.Request.Query[parameter].ToString();
            JObject entity = Entities.Values.FirstOrDefault(e => e["id"]["entityType"].ToString() == entityType && e["name"].ToString() == name);
            if (entity == null)
            {
                await Error(context, 404, "Requested item wasn't found!", 32);
                return;
            }
            await Answer(context, 200, entity);
        }

        private static async Task SaveAttributes(HttpContext context)
        {
            if (!Authorized(context))
            {
                await Error(context, 401, "Authentication failed", 10);
                return;
            }
            string id = context.Request.RouteValues["entityId"].ToString();
            if (!Entities.TryGetValue(id, out JObject entity) || entity["id"]["entityType"].ToString() != context.Request.RouteValues["entityType"].ToString())
            {
                await Error(context, 404, "Requested item wasn't found!", 32);
                return;
            }
            JObject body = await Body(context);
            JObject saved = Attributes.GetOrAdd(id, _ => new JObject());
            lock (saved)
            {
                saved.Merge(body, new JsonMergeSettings { MergeArrayHandling = MergeArrayHandling.Replace });
            }
            context.Response.StatusCode = 200;
        }

        private static async Task GetAttributes(HttpContext context)
        {
            if (!Authorized(context))
            {
                await Error(context, 401, "Authentication failed", 10);
                return;
            }
            string id = context.Request.RouteValues["entityId"].ToString();
            var list = new JArray();
            if (Attributes.TryGetValue(id, out JObject saved))
            {
                foreach (JProperty property in saved.Properties())
                {
                    // Each entry holds only key and value, while ThingsBoard also gives
                    // lastUpdateTs; ThingsBoard narrows the list by a keys query parameter, which
                    // is ignored here.
                    list.Add(new JObject { ["key"] = property.Name, ["value"] = property.Value });
                }
            }
            await Answer(context, 200, list);
        }

        private static async Task SaveRelation(HttpContext context)
        {
            if (!Authorized(context))
            {
                await Error(context, 401, "Authentication failed", 10);
                return;
            }
            JObject body = await Body(context);
            string fromId = body?["from"]?["id"]?.ToString();
            string toId = body?["to"]?["id"]?.ToString();
            if (string.IsNullOrEmpty(fromId) || string.IsNullOrEmpty(toId) || !Entities.ContainsKey(fromId) || !Entities.ContainsKey(toId))
            {
                await Error(context, 400, "Relation entities should be specified and exist!", 31);
                return;
            }
            if (body["type"] == null || body["type"].Type == JTokenType.Null)
            {
                body["type"] = "Contains";
            }
            body["typeGroup"] = body["typeGroup"]?.Type == JTokenType.String ? body["typeGroup"] : "COMMON";
            lock (Gate)
            {
                Relations.RemoveAll(r => r["from"]["id"].ToString() == fromId && r["to"]["id"].ToString() == toId && r["type"].ToString() == body["type"].ToString());
                Relations.Add(body);
            }
            await Answer(context, 200, body);
        }

        private static async Task FindRelations(HttpContext context)
        {
            if (!Authorized(context))
            {
                await Error(context, 401, "Authentication failed", 10);
                return;
            }
            string fromId = context.Request.Query["fromId"].ToString();
            string toId = context.Request.Query["toId"].ToString();
            List<JObject> found;
            lock (Gate)
            {
                // Only fromId and toId narrow the list. The fromType, toType, relationType and
                // relationTypeGroup parameters are ignored, and a call with neither id lists every
                // relation. ThingsBoard needs an id together with its type.
                found = Relations.Where(r => (fromId == "" || r["from"]["id"].ToString() == fromId) && (toId == "" || r["to"]["id"].ToString() == toId)).ToList();
            }
            await Answer(context, 200, new JArray(found));
        }

        /// <summary>
        /// Deletes every common relation from or to the entity, as the platform's DELETE api/relations does.
        /// </summary>
        private static async Task DeleteRelations(HttpContext context)
        {
            if (!Authorized(context))
            {
                await Error(context, 401, "Authentication failed", 10);
                return;
            }
            string entityId = context.Request.Query["entityId"].ToString();
            string entityType = context.Request.Query["entityType"].ToString();
            if (!Entities.TryGetValue(entityId, out JObject entity) || entity["id"]["entityType"].ToString() != entityType)
            {
                await Error(context, 404, "Requested item wasn't found!", 32);
                return;
            }
            lock (Gate)
            {
                // Relations of every typeGroup are removed, whereas ThingsBoard's delete removes
                // only those of the COMMON group.
                Relations.RemoveAll(r => r["from"]["id"].ToString() == entityId || r["to"]["id"].ToString() == entityId);
            }
            context.Response.StatusCode = 200;
        }
    }
}
