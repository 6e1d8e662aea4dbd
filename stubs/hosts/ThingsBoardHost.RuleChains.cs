// Stand-in for ThingsBoard's rule chains, under /thingsboard/ on the hosts program: create (POST api/ruleChain), save the
// nodes and connections (POST api/ruleChain/metadata, the nodes given ids), read one and its metadata, list them a page at
// a time with a name search (GET api/ruleChains?pageSize&page&textSearch, names starting with the search, any case, as
// the platform searches), and delete (DELETE api/ruleChain/{id}). Kept in memory while the hosts program runs; nothing
// is executed.
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Newtonsoft.Json.Linq;

namespace Stubs.Hosts
{
    public static partial class ThingsBoardHost
    {
        private static readonly ConcurrentDictionary<string, JObject> RuleChains = new ConcurrentDictionary<string, JObject>();
        private static readonly ConcurrentDictionary<string, JObject> RuleChainMetadata = new ConcurrentDictionary<string, JObject>();

        private static void MapRuleChains(IEndpointRouteBuilder endpoints)
        {
            endpoints.MapPost(Prefix + "ruleChain", SaveRuleChain);
            endpoints.MapPost(Prefix + "ruleChain/metadata", SaveRuleChainMetadata);
            endpoints.MapGet(Prefix + "ruleChain/{ruleChainId}", GetRuleChain);
            endpoints.MapGet(Prefix + "ruleChain/{ruleChainId}/metadata", GetRuleChainMetadata);
            endpoints.MapGet(Prefix + "ruleChains", ListRuleChains);
            endpoints.MapDelete(Prefix + "ruleChain/{ruleChainId}", DeleteRuleChain);
        }

        private static async Task SaveRuleChain(HttpContext context)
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
                await Error(context, 400, "Rule chain name should be specified!", 31);
                return;
            }
            // Every call makes a new chain with a fresh id, even when the body carries an id,
            // whereas ThingsBoard updates the existing rule chain whose id is given.
            string id = Guid.NewGuid().ToString();
            var chain = new JObject
            {
                ["id"] = new JObject { ["entityType"] = "RULE_CHAIN", ["id"] = id },
                ["createdTime"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
                ["name"] = name,
                ["type"] = body["type"]?.ToString() ?? "CORE",
                ["firstRuleNodeId"] = null,
                ["root"] = false,
                ["debugMode"] = body["debugMode"]?.Type == JTokenType.Boolean ? body["debugMode"] : false,
                ["configuration"] = body["configuration"],
            };
            RuleChains[id] = chain;
            await Answer(context, 200, chain);
        }

        private static async Task SaveRuleChainMetadata(HttpContext context)
        {
            if (!Authorized(context))
            {
                await Error(context, 401, "Authentication failed", 10);
                return;
            }
            JObject body = await Body(context);
            string id = body?["ruleChainId"]?["id"]?.ToString();
            if (body == null || id == null || !RuleChains.TryGetValue(id, out JObject chain))
            {
                await Error(context, 404, "Requested item wasn't found!", 32);
                return;
            }
            JArray nodes = body["nodes"] as JArray ?? new JArray();
            foreach (JObject node in nodes.OfType<JObject>())
            {
                // Every node gets a new id on each save, even one that already carries an id,
                // whereas ThingsBoard keeps the ids of existing nodes and creates only those
                // without one.
                node["id"] = new JObject { ["entityType"] = "RULE_NODE", ["id"] = Guid.NewGuid().ToString() };
                node["ruleChainId"] = chain["id"].DeepClone();
            }
            body["nodes"] = nodes;
            int first = body["firstNodeIndex"]?.Type == JTokenType.Integer ? (int)body["firstNodeIndex"] : -1;
            chain["firstRuleNodeId"] = first >= 0 && first < nodes.Count ? nodes[first]["id"].DeepClone() : null;
            RuleChainMetadata[id] = body;
            await Answer(context, 200, body);
        }

        private static async Task GetRuleChain(HttpContext context)
        {
            if (!Authorized(context))
            {
                await Error(context, 401, "Authentication failed", 10);
                return;
            }
            if (!RuleChains.TryGetValue(context.Request.RouteValues["ruleChainId"].ToString(), out JObject chain))
            {
                await Error(context, 404, "Requested item wasn't found!", 32);
                return;
            }
            await Answer(context, 200, chain);
        }

        private static async Task GetRuleChainMetadata(HttpContext context)
        {
            if (!Authorized(context))
            {
                await Error(context, 401, "Authentication failed", 10);
                return;
            }
            string id = context.Request.RouteValues["ruleChainId"].ToString();
            if (!RuleChains.TryGetValue(id, out JObject chain))
            {
                await Error(context, 404, "Requested item wasn't found!", 32);
                return;
            }
            JObject metadata = RuleChainMetadata.TryGetValue(id, out JObject saved)
                ? saved
                : new JObject { ["ruleChainId"] = chain["id"].DeepClone(), ["firstNodeIndex"] = null, ["nodes"] = new JArray(), ["connections"] = new JArray(), ["ruleChainConnections"] = null };
            await Answer(context, 200, metadata);
        }

        private static async Task ListRuleChains(HttpContext context)
        {
            if (!Authorized(context))
            {
                await Error(context, 401, "Authentication failed", 10);
                return;
            }
            if (!int.TryParse(context.Request.Query["pageSize"], out int pageSize) || pageSize < 1
                || !int.TryParse(context.Request.Query["page"], out int page) || page < 0)
            {
                await Error(context, 400, "Invalid page parameters", 31);
                return;
            }
            string search = context.Request.Query["textSearch"].ToString();
            var found = RuleChains.Values
                .Where(c => c["name"].ToString().StartsWith(search, StringComparison.OrdinalIgnoreCase))
                .OrderBy(c => (long)c["createdTime"]).ThenBy(c => c["id"]["id"].ToString())
                .ToList();
            int totalPages = (found.Count + pageSize - 1) / pageSize;
            await Answer(context, 200, new JObject
            {
                ["data"] = new JArray(found.Skip(page * pageSize).Take(pageSize)),
                ["totalPages"] = totalPages,
                ["totalElements"] = found.Count,
                ["hasNext"] = page + 1 < totalPages,
            });
        }

        private static async Task DeleteRuleChain(HttpContext context)
        {
            if (!Authorized(context))
            {
                await Error(context, 401, "Authentication failed", 10);
                return;
            }
            string id = context.Request.RouteValues["ruleChainId"].ToString();
            if (!RuleChains.TryRemove(id, out _))
            {
                await Error(context, 404, "Requested item wasn't found!", 32);
                return;
            }
            RuleChainMetadata.TryRemove(id, out _);
            context.Response.StatusCode = 200;
        }
    }
}
