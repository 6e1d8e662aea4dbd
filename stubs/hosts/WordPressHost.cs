// Stand-in for the WordPress site of the knowledge base (no WordPress here), under /wordpress/wp-json/ on the hosts
// program: the JWT plugin's token and validate routes (one account: WP_USERNAME / WP_PASSWORD, by default the
// credentials the program sends), and the REST routes wp/v2/ht-kb-category and wp/v2/ht-kb over the MariaDB database
// "wordpress" (stubs/hosts/wordpress.sql), paged as WordPress pages them: a page past the last one answers 400
// rest_post_invalid_page_number, and status=private needs a valid token.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Stubs.Hosts
{
    public static class WordPressHost
    {
        private const string Prefix = "/wordpress/wp-json/";

        private static string ConnectionString =>
            Environment.GetEnvironmentVariable("WORDPRESS_STANDIN_DB") ?? "Server=127.0.0.1;Database=wordpress;Uid=dbuser;Pwd=DataManager-Sample-1";

        private static string UserName => Environment.GetEnvironmentVariable("WP_USERNAME") ?? "<WP_USERNAME>";
        private static string Password => Environment.GetEnvironmentVariable("WP_PASSWORD") ?? "<WP_PASSWORD>";

        private static readonly ConcurrentDictionary<string, bool> Tokens = new ConcurrentDictionary<string, bool>();

        public static void Map(IEndpointRouteBuilder endpoints)
        {
            endpoints.MapPost(Prefix + "jwt-auth/v1/token", Token);
            endpoints.MapPost(Prefix + "jwt-auth/v1/token/validate", Validate);
            endpoints.MapGet(Prefix + "wp/v2/ht-kb-category", Categories);
            endpoints.MapGet(Prefix + "wp/v2/ht-kb", Articles);
        }

        private static Task Answer(HttpContext context, int status, object body)
        {
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            return context.Response.WriteAsync(JsonConvert.SerializeObject(body));
        }

        private static Task Error(HttpContext context, int status, string code, string message)
        {
            return Answer(context, status, new { code, message, data = new { status } });
        }

        private static bool Authorized(HttpContext context)
        {
            string header = context.Request.Headers["Authorization"].ToString();
            return header.StartsWith("Bearer ") && Tokens.ContainsKey(header.Substring(7));
        }

        private static async Task Token(HttpContext context)
        {
            string user, password;
            if (context.Request.HasFormContentType)
            {
                IFormCollection form = await context.Request.ReadFormAsync();
                user = form["username"];
                password = form["password"];
            }
            else
            {
                JObject body = JObject.Parse(await new StreamReader(context.Request.Body).ReadToEndAsync());
                user = body["username"]?.ToString();
                password = body["password"]?.ToString();
            }
            // A wrong user name and a wrong password both give incorrect_password, whereas the JWT
            // plugin reports an unknown user as invalid_username.
            if (user != UserName || password != Password)
            {
                await Error(context, 403, "[jwt_auth] incorrect_password", "The password you entered for the username is incorrect.");
                return;
            }
            // The token is a random hex GUID that stays valid until the hosts program stops,
            // unlike the JWT plugin, which returns a signed JWT with an expiry.
            string token = Guid.NewGuid().ToString("N");
            Tokens[token] = true;
            await Answer(context, 200, new { token, user_email = user, user_nicename = user, user_display_name = user });
        }

        private static async Task Validate(HttpContext context)
        {
            if (!Authorized(context))
            {
                await Error(context, 403, "jwt_auth_invalid_token", "Signature verification failed");
                return;
            }
            await Answer(context, 200, new { code = "jwt_auth_valid_token", data = new { status = 200 } });
        }

        private static int QueryNumber(HttpContext context, string name, int fallback)
        {
            return int.TryParse(context.Request.Query[name].ToString(), out int value) ? value : fallback;
        }

        private static async Task Categories(HttpContext context)
        {
            // A per_page above 100 is cut to 100 here, where WordPress answers 400
            // rest_invalid_param.
            int perPage = Math.Min(QueryNumber(context, "per_page", 10), 100);
            int page = QueryNumber(context, "page", 1);
            var categories = new List<object>();
            using var connection = new MySqlConnection(ConnectionString);
            connection.Open();
            using var command = new MySqlCommand("SELECT Id, Name FROM KbCategories ORDER BY Name LIMIT @take OFFSET @skip", connection);
            command.Parameters.AddWithValue("@take", perPage);
            command.Parameters.AddWithValue("@skip", (page - 1) * perPage);
            using var reader = command.ExecuteReader();
            while (reader.Read())
            {
                categories.Add(new { id = reader.GetInt32(0), name = reader.GetString(1), taxonomy = "ht_kb_category", parent = 0 });
            }
            // No X-WP-Total or X-WP-TotalPages headers are sent with categories, unlike WordPress,
            // which sends them for term lists as well.
            await Answer(context, 200, categories);
        }

        private static async Task Articles(HttpContext context)
        {
            int perPage = Math.Min(QueryNumber(context, "per_page", 10), 100);
            int page = QueryNumber(context, "page", 1);
            string status = context.Request.Query["status"].ToString();
            status = status == "" ? "publish" : status;
            if (status != "publish" && !Authorized(context))
            {
                await Error(context, 400, "rest_invalid_param", "Invalid parameter(s): status");
                return;
            }
            using var connection = new MySqlConnection(ConnectionString);
            connection.Open();
            long total;
            using (var count = new MySqlCommand("SELECT COUNT(*) FROM KbArticles WHERE Status = @status", connection))
            {
                count.Parameters.AddWithValue("@status", status);
                total = (long)count.ExecuteScalar();
            }
            long pages = (total + perPage - 1) / perPage;
            if (page > pages && total > 0)
            {
                await Error(context, 400, "rest_post_invalid_page_number", "The page number requested is larger than the number of pages available.");
                return;
            }
            var articles = new List<object>();
            // Articles come newest id first, whereas WordPress orders them by date by default.
            using var command = new MySqlCommand("SELECT Id, Title, Content, Link, Password, CategoryIds FROM KbArticles WHERE Status = @status ORDER BY Id DESC LIMIT @take OFFSET @skip", connection);
            command.Parameters.AddWithValue("@status", status);
            command.Parameters.AddWithValue("@take", perPage);
            command.Parameters.AddWithValue("@skip", (page - 1) * perPage);
            using var reader = command.ExecuteReader();
            while (reader.Read())
            {
                bool isProtected = !reader.IsDBNull(4) && reader.GetString(4) != "";
                string categoryIds = reader.IsDBNull(5) ? "" : reader.GetString(5);
                articles.Add(new
                {
                    id = reader.GetInt32(0),
                    status,
                    link = reader.GetString(3),
                    title = new { rendered = reader.GetString(1) },
                    content = new { rendered = isProtected || reader.IsDBNull(2) ? "" : reader.GetString(2), @protected = isProtected },
                    ht_kb_category = categoryIds.Split(',', StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToArray()
                });
            }
            context.Response.Headers["X-WP-Total"] = total.ToString();
            context.Response.Headers["X-WP-TotalPages"] = pages.ToString();
            await Answer(context, 200, articles);
        }
    }
}
