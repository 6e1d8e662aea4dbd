// Stands in for GitLab's REST API v4 (no GitLab runs here), at the address of the SystemSettings row GitLabApiBaseUrl
// (http://localhost:8901/gitlab): the repository files of a project, kept in memory while it runs, per project and
// branch. GET .../repository/files/{path}?ref= gives a file (content in base64), POST .../repository/files/{path}
// (branch, content, commit_message) creates one (400 when it is there already), GET .../repository/tree?ref=&path=
// lists the entries directly under a folder (404 when there is none). Every call needs the PRIVATE-TOKEN header with
// GITLAB_STANDIN_TOKEN (sample-gitlab-token-of-this-machine-only unless set), as in the row CspGitlabProjectToken.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Newtonsoft.Json.Linq;

namespace Stubs.Hosts
{
    public static class GitLabStandIn
    {
        private const string Prefix = "/gitlab/api/v4/projects/{id}/repository";

        // (project, branch, path) -> content
        private static readonly Dictionary<(string Project, string Branch, string Path), string> Files =
            new Dictionary<(string, string, string), string>();

        private static string Token => Environment.GetEnvironmentVariable("GITLAB_STANDIN_TOKEN") ?? "sample-gitlab-token-of-this-machine-only";

        public static void Map(IEndpointRouteBuilder endpoints)
        {
            endpoints.MapGet(Prefix + "/files/{file}", GetFile);
            endpoints.MapPost(Prefix + "/files/{file}", CreateFile);
            endpoints.MapGet(Prefix + "/tree", Tree);
        }

        private static Task GetFile(HttpContext context)
        {
            if (!SignedIn(context))
            {
                return Message(context, 401, "401 Unauthorized");
            }
            string project = (string)context.Request.RouteValues["id"];
            string path = FilePath(context);
            // A missing ref falls back to "master" here, while GitLab's get-file call requires ref
            // and refuses the request without it.
            string branch = Ref(context.Request.Query["ref"]);
            string content;
            lock (Files)
            {
                if (!Files.TryGetValue((project, branch, path), out content))
                {
                    return Message(context, 404, "404 File Not Found");
                }
            }
            // GitLab's file response also carries blob_id, commit_id, last_commit_id and
            // content_sha256, which this stub leaves out.
            return Json(context, 200, new JObject
            {
                ["file_name"] = path.Split('/').Last(),
                ["file_path"] = path,
                ["size"] = Encoding.UTF8.GetByteCount(content),
                ["encoding"] = "base64",
                ["content"] = Convert.ToBase64String(Encoding.UTF8.GetBytes(content)),
                ["ref"] = branch
            });
        }

        private static async Task CreateFile(HttpContext context)
        {
            if (!SignedIn(context))
            {
                await Message(context, 401, "401 Unauthorized");
                return;
            }
            string project = (string)context.Request.RouteValues["id"];
            string path = FilePath(context);
            JObject body;
            try
            {
                body = JObject.Parse(await new StreamReader(context.Request.Body).ReadToEndAsync());
            }
            catch (Exception)
            {
                await Message(context, 400, "400 Bad request - body is not JSON");
                return;
            }
            string branch = (string)body["branch"];
            if (string.IsNullOrEmpty(branch) || body["content"] == null || string.IsNullOrEmpty((string)body["commit_message"]))
            {
                await Message(context, 400, "branch, content and commit_message are required");
                return;
            }
            lock (Files)
            {
                if (Files.ContainsKey((project, branch, path)))
                {
                    context.Response.StatusCode = 400;
                }
                else
                {
                    // The encoding field is ignored and content is stored as sent, unlike GitLab,
                    // which decodes it when encoding is base64. No commit is made either.
                    Files[(project, branch, path)] = (string)body["content"];
                }
            }
            if (context.Response.StatusCode == 400)
            {
                await Message(context, 400, "A file with this name already exists");
                return;
            }
            await Json(context, 201, new JObject { ["file_path"] = path, ["branch"] = branch });
        }

        private static Task Tree(HttpContext context)
        {
            if (!SignedIn(context))
            {
                return Message(context, 401, "401 Unauthorized");
            }
            string project = (string)context.Request.RouteValues["id"];
            string branch = Ref(context.Request.Query["ref"]);
            string folder = ((string)context.Request.Query["path"] ?? "").Trim('/');
            string prefix = folder == "" ? "" : folder + "/";
            var entries = new JArray();
            lock (Files)
            {
                // Every matching entry comes back in one response and without an id, whereas
                // GitLab pages the tree (20 per page by default) and gives each entry its object
                // id.
                foreach (var group in Files.Keys.Where(k => k.Project == project && k.Branch == branch && k.Path.StartsWith(prefix))
                    .Select(k => k.Path.Substring(prefix.Length)).GroupBy(rest => rest.Split('/')[0]).OrderBy(g => g.Key))
                {
                    bool isFolder = group.Any(rest => rest.Contains('/'));
                    entries.Add(new JObject
                    {
                        ["name"] = group.Key,
                        ["type"] = isFolder ? "tree" : "blob",
                        ["path"] = prefix + group.Key,
                        ["mode"] = isFolder ? "040000" : "100644"
                    });
                }
            }
            if (entries.Count == 0 && folder != "")
            {
                return Message(context, 404, "404 Tree Not Found");
            }
            return Json(context, 200, entries);
        }

        private static bool SignedIn(HttpContext context)
        {
            return context.Request.Headers["PRIVATE-TOKEN"] == Token;
        }

        private static string FilePath(HttpContext context)
        {
            return Uri.UnescapeDataString((string)context.Request.RouteValues["file"]);
        }

        private static string Ref(string value)
        {
            return string.IsNullOrEmpty(value) ? "master" : value;
        }

        private static Task Message(HttpContext context, int status, string message)
        {
            return Json(context, status, new JObject { ["message"] = message });
        }

        private static Task Json(HttpContext context, int status, JToken value)
        {
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            return context.Response.WriteAsync(value.ToString());
        }
    }
}
