// Stand-in for Keycloak (not had here): the realm token endpoint (client credentials) and the admin REST calls the
// program makes on users, realm roles, composite roles and users' realm role mappings, kept in memory while it runs.
// Any client id and secret sign in; admin calls need a token it issued.
// The UMA grant (grant_type urn:ietf:params:oauth:grant-type:uma-ticket, with an audience, the caller's token as bearer)
// gives a requesting party token (a JWT signed HS256 with a key made at start) whose "authorization" claim grants the
// resource AllResources the scopes of a role-based policy: each realm role of the caller (for a client token, its
// service account user "service-account-<client id>", roles of composites included) is a scope. No scope: 403.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Newtonsoft.Json.Linq;

namespace Stubs.Hosts
{
    public static class KeycloakStandIn
    {
        // token -> the client id it was issued to
        private static readonly ConcurrentDictionary<string, string> Tokens = new ConcurrentDictionary<string, string>();
        /// <summary>
        /// RPTs are signed HS256 with this key, which is made at start and published nowhere,
        /// unlike Keycloak, whose realm keys sign RS256 by default and are listed at the realm's
        /// certs endpoint.
        /// </summary>
        private static readonly byte[] RptKey = RandomNumberGenerator.GetBytes(32);
        private static readonly List<JObject> Users = new List<JObject>();
        private static readonly List<JObject> Roles = new List<JObject>();
        private static readonly Dictionary<string, List<string>> Composites = new Dictionary<string, List<string>>();
        private static readonly Dictionary<string, List<string>> RoleMappings = new Dictionary<string, List<string>>();

        /// <summary>
        /// Every {realm} shares the same tokens, users, roles and mappings here, whereas Keycloak
        /// keeps each realm apart.
        /// </summary>
        public static void Map(IEndpointRouteBuilder endpoints)
        {
            endpoints.MapPost("/realms/{realm}/protocol/openid-connect/token", Token);
            endpoints.MapPost("/admin/realms/{realm}/users", CreateUser);
            endpoints.MapGet("/admin/realms/{realm}/users", FindUsers);
            endpoints.MapPost("/admin/realms/{realm}/roles", CreateRole);
            endpoints.MapGet("/admin/realms/{realm}/roles/{role}", GetRole);
            endpoints.MapPost("/admin/realms/{realm}/roles/{role}/composites", AddComposites);
            endpoints.MapGet("/admin/realms/{realm}/roles/{role}/composites", GetComposites);
            endpoints.MapGet("/admin/realms/{realm}/users/{id}/role-mappings/realm", GetRoleMappings);
            endpoints.MapPost("/admin/realms/{realm}/users/{id}/role-mappings/realm", AddRoleMappings);
            endpoints.MapDelete("/admin/realms/{realm}/users/{id}/role-mappings/realm", RemoveRoleMappings);
        }

        private static async Task Token(HttpContext context)
        {
            IFormCollection form = await context.Request.ReadFormAsync();
            if (form["grant_type"] == "urn:ietf:params:oauth:grant-type:uma-ticket")
            {
                await UmaTicket(context, form);
                return;
            }
            // Any non-empty client id and secret sign in here, and the access token is an opaque
            // GUID rather than Keycloak's signed JWT.
            if (form["grant_type"] != "client_credentials" || string.IsNullOrEmpty(form["client_id"]) || string.IsNullOrEmpty(form["client_secret"]))
            {
                context.Response.StatusCode = 401;
                await context.Response.WriteAsync("{\"error\":\"unauthorized_client\"}");
                return;
            }
            string token = Guid.NewGuid().ToString("N");
            Tokens[token] = form["client_id"];
            await Json(context, new JObject { ["access_token"] = token, ["token_type"] = "Bearer", ["expires_in"] = 300 });
        }

        private static async Task UmaTicket(HttpContext context, IFormCollection form)
        {
            string authorization = context.Request.Headers["Authorization"];
            if (authorization == null || !authorization.StartsWith("Bearer ") || !Tokens.TryGetValue(authorization.Substring(7), out string clientId))
            {
                context.Response.StatusCode = 401;
                await context.Response.WriteAsync("{\"error\":\"invalid_grant\",\"error_description\":\"Invalid bearer token\"}");
                return;
            }
            string audience = form["audience"];
            if (string.IsNullOrEmpty(audience))
            {
                context.Response.StatusCode = 400;
                await context.Response.WriteAsync("{\"error\":\"invalid_request\",\"error_description\":\"You must provide the audience\"}");
                return;
            }
            // The audience is only copied into the aud claim. Scopes come from the caller's realm
            // roles, not from the policies of the audience client as Keycloak evaluates them.
            List<string> scopes = RealmRolesOf("service-account-" + clientId.ToLowerInvariant());
            if (scopes.Count == 0)
            {
                context.Response.StatusCode = 403;
                await context.Response.WriteAsync("{\"error\":\"access_denied\",\"error_description\":\"not_authorized\"}");
                return;
            }
            long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            var claims = new JObject
            {
                ["exp"] = now + 300,
                ["iat"] = now,
                ["jti"] = Guid.NewGuid().ToString(),
                ["iss"] = $"{context.Request.Scheme}://{context.Request.Host}/realms/{context.Request.RouteValues["realm"]}",
                ["aud"] = audience,
                ["azp"] = clientId,
                ["authorization"] = new JObject
                {
                    ["permissions"] = new JArray(new JObject { ["rsname"] = "AllResources", ["scopes"] = new JArray(scopes.ToArray()) })
                }
            };
            string unsigned = Base64Url(Encoding.UTF8.GetBytes("{\"alg\":\"HS256\",\"typ\":\"JWT\"}")) + "." + Base64Url(Encoding.UTF8.GetBytes(claims.ToString(Newtonsoft.Json.Formatting.None)));
            string rpt = unsigned + "." + Base64Url(HMACSHA256.HashData(RptKey, Encoding.ASCII.GetBytes(unsigned)));
            await Json(context, new JObject { ["access_token"] = rpt, ["token_type"] = "Bearer", ["expires_in"] = 300, ["upgraded"] = false });
        }

        /// <summary>
        /// The realm roles mapped to the user of that name, with the roles of composite roles.
        /// </summary>
        private static List<string> RealmRolesOf(string username)
        {
            string id;
            lock (Users)
            {
                id = (string)Users.FirstOrDefault(u => string.Equals((string)u["username"], username, StringComparison.OrdinalIgnoreCase))?["id"];
            }
            var roles = new List<string>();
            if (id == null)
            {
                return roles;
            }
            var pending = new Queue<string>();
            lock (RoleMappings)
            {
                (RoleMappings.TryGetValue(id, out var mapped) ? mapped : new List<string>()).ForEach(pending.Enqueue);
            }
            lock (Composites)
            {
                while (pending.Count > 0)
                {
                    string role = pending.Dequeue();
                    if (roles.Contains(role))
                    {
                        continue;
                    }
                    roles.Add(role);
                    (Composites.TryGetValue(role, out var children) ? children : new List<string>()).ForEach(pending.Enqueue);
                }
            }
            return roles;
        }

        private static string Base64Url(byte[] bytes)
        {
            return Convert.ToBase64String(bytes).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }

        private static Task CreateUser(HttpContext context) => Admin(context, async () =>
        {
            JObject user = JObject.Parse(await new StreamReader(context.Request.Body).ReadToEndAsync());
            lock (Users)
            {
                // This duplicate check is case-sensitive and keeps the username as sent, while
                // Keycloak lowercases usernames, so names that differ only in case conflict there.
                if (Users.Any(u => (string)u["username"] == (string)user["username"]))
                {
                    context.Response.StatusCode = 409;
                    return;
                }
                user["id"] = Guid.NewGuid().ToString();
                Users.Add(user);
            }
            context.Response.StatusCode = 201;
            context.Response.Headers["Location"] = context.Request.Path + "/" + user["id"];
        });

        private static Task FindUsers(HttpContext context) => Admin(context, () =>
        {
            string username = context.Request.Query["username"];
            bool exact = context.Request.Query["exact"] == "true";
            lock (Users)
            {
                return Json(context, new JArray(Users.Where(u => string.IsNullOrEmpty(username) || (exact
                    ? string.Equals((string)u["username"], username, StringComparison.OrdinalIgnoreCase)
                    : ((string)u["username"] ?? "").Contains(username, StringComparison.OrdinalIgnoreCase)))));
            }
        });

        private static Task CreateRole(HttpContext context) => Admin(context, async () =>
        {
            JObject role = JObject.Parse(await new StreamReader(context.Request.Body).ReadToEndAsync());
            lock (Roles)
            {
                if (Roles.Any(r => (string)r["name"] == (string)role["name"]))
                {
                    context.Response.StatusCode = 409;
                    return;
                }
                role["id"] = Guid.NewGuid().ToString();
                Roles.Add(role);
            }
            context.Response.StatusCode = 201;
        });

        private static Task GetRole(HttpContext context) => Admin(context, () =>
        {
            JObject role = FindRole((string)context.Request.RouteValues["role"]);
            if (role == null)
            {
                context.Response.StatusCode = 404;
                return Task.CompletedTask;
            }
            return Json(context, role);
        });

        private static Task AddComposites(HttpContext context) => Admin(context, async () =>
        {
            // The stub checks neither this role nor the added roles, whereas Keycloak answers 404
            // for an unknown role.
            string role = (string)context.Request.RouteValues["role"];
            JArray added = JArray.Parse(await new StreamReader(context.Request.Body).ReadToEndAsync());
            lock (Composites)
            {
                List<string> names = Composites.TryGetValue(role, out var list) ? list : Composites[role] = new List<string>();
                names.AddRange(added.Select(r => (string)r["name"]).Where(n => !names.Contains(n)));
            }
            context.Response.StatusCode = 204;
        });

        private static Task GetComposites(HttpContext context) => Admin(context, () =>
        {
            string role = (string)context.Request.RouteValues["role"];
            if (FindRole(role) == null)
            {
                context.Response.StatusCode = 404;
                return Task.CompletedTask;
            }
            lock (Composites)
            {
                var names = Composites.TryGetValue(role, out var list) ? list : new List<string>();
                return Json(context, new JArray(names.Select(FindRole).Where(r => r != null)));
            }
        });

        private static Task GetRoleMappings(HttpContext context) => Admin(context, () =>
        {
            lock (RoleMappings)
            {
                // An unknown user id gives an empty list here rather than Keycloak's 404.
                var names = RoleMappings.TryGetValue((string)context.Request.RouteValues["id"], out var list) ? list : new List<string>();
                return Json(context, new JArray(names.Select(FindRole).Where(r => r != null)));
            }
        });

        private static Task AddRoleMappings(HttpContext context) => ChangeRoleMappings(context, (names, changed) => names.AddRange(changed.Where(n => !names.Contains(n))));

        private static Task RemoveRoleMappings(HttpContext context) => ChangeRoleMappings(context, (names, changed) => names.RemoveAll(changed.Contains));

        private static Task ChangeRoleMappings(HttpContext context, Action<List<string>, List<string>> change) => Admin(context, async () =>
        {
            string id = (string)context.Request.RouteValues["id"];
            List<string> changed = JArray.Parse(await new StreamReader(context.Request.Body).ReadToEndAsync()).Select(r => (string)r["name"]).ToList();
            lock (Users)
            {
                if (!Users.Any(u => (string)u["id"] == id) || changed.Any(n => FindRole(n) == null))
                {
                    context.Response.StatusCode = 404;
                    return;
                }
            }
            lock (RoleMappings)
            {
                change(RoleMappings.TryGetValue(id, out var list) ? list : RoleMappings[id] = new List<string>(), changed);
            }
            context.Response.StatusCode = 204;
        });

        private static JObject FindRole(string name)
        {
            lock (Roles)
            {
                return Roles.FirstOrDefault(r => (string)r["name"] == name);
            }
        }

        private static async Task Admin(HttpContext context, Func<Task> handle)
        {
            string authorization = context.Request.Headers["Authorization"];
            if (authorization == null || !authorization.StartsWith("Bearer ") || !Tokens.ContainsKey(authorization.Substring(7)))
            {
                context.Response.StatusCode = 401;
                return;
            }
            await handle();
        }

        private static Task Json(HttpContext context, JToken value)
        {
            context.Response.ContentType = "application/json";
            return context.Response.WriteAsync(value.ToString());
        }
    }
}
