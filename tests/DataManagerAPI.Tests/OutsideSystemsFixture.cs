/*
 * Gives the outside-system tests a shared S3 endpoint plus helpers for the database and for HTTP
 * answers. The constructor first sets USER when neither USER nor USERNAME is set. It then probes
 * port 8902 and launches moto_server there only if nothing is listening. Dispose stops only a
 * process this fixture launched. S3 and Hosts are shared clients used by the tests. Sql, Scalar
 * and Json are static and need no fixture instance. ThingsBoard logs in anew on every call, so
 * calls need no set order.
 */
using System;
using System.Diagnostics;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DataManagerAPI.Tests
{
    /// <summary>
    /// S3 for the MinIO jobs: moto_server on localhost:8902 (the sample Config.json's MinIOEndpoint), started here when
    /// none answers there and stopped again at the end; plus the small helpers the outside-system tests share.
    /// </summary>
    public class OutsideSystemsFixture : IDisposable
    {
        /// <summary>
        /// Stays null when a server already answered on 8902, so Dispose leaves a server it did not
        /// start running.
        /// </summary>
        private readonly Process moto;

        /// <summary>
        /// Talks to the S3 server directly, outside the program under test; the tests use it to
        /// create buckets.
        /// </summary>
        public HttpClient S3 { get; } = new HttpClient { BaseAddress = new Uri("http://localhost:8902/") };
        /// <summary>
        /// One client for the hosts behind 8901, told apart by route prefix such as
        /// thingsboard/api/.
        /// </summary>
        public HttpClient Hosts { get; } = new HttpClient { BaseAddress = new Uri("http://localhost:8901/") };

        public OutsideSystemsFixture()
        {
            // The Presto client names the session's user after USER (or USERNAME), as a login shell sets it.
            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("USER")) && string.IsNullOrEmpty(Environment.GetEnvironmentVariable("USERNAME")))
            {
                // Sets the variable at process scope, so later readers in this process and any
                // child started afterwards, moto_server included, see it.
                Environment.SetEnvironmentVariable("USER", Environment.UserName);
            }
            if (!Answers(8902))
            {
                moto = Process.Start(new ProcessStartInfo("moto_server", "-H 127.0.0.1 -p 8902") { RedirectStandardOutput = true, RedirectStandardError = true });
                // Polls at most 60 times with 500 ms between tries, about 30 seconds; if the
                // server never answers, the constructor still returns and the failure surfaces in
                // the first S3 request.
                for (int i = 0; i < 60 && !Answers(8902); i++)
                {
                    Thread.Sleep(500);
                }
            }
        }

        /// <summary>
        /// A completed TCP connect counts as "something is listening"; a refused connect raises
        /// SocketException and gives false, while any other exception propagates.
        /// </summary>
        private static bool Answers(int port)
        {
            try
            {
                using var client = new TcpClient();
                client.Connect("127.0.0.1", port);
                return true;
            }
            catch (SocketException)
            {
                return false;
            }
        }

        /// <summary>
        /// AllowUserVariables lets the SQL text use @-variables that are not supplied as
        /// parameters.
        /// </summary>
        public static void Sql(string sql, params (string Name, object Value)[] parameters)
        {
            TestDatabase.Run("Server=127.0.0.1;Uid=dbuser;Pwd=DataManager-Sample-1;AllowUserVariables=true", sql, parameters);
        }

        /// <summary>
        /// Opens a fresh connection for each call. Returns the first column of the first row, null
        /// when there are no rows, or DBNull for a SQL NULL.
        /// </summary>
        public static object Scalar(string sql, params (string Name, object Value)[] parameters)
        {
            using var connection = new MySqlConnection("Server=127.0.0.1;Uid=dbuser;Pwd=DataManager-Sample-1");
            connection.Open();
            using var command = new MySqlCommand(sql, connection);
            foreach (var (name, value) in parameters)
            {
                command.Parameters.AddWithValue(name, value);
            }
            return command.ExecuteScalar();
        }

        /// <summary>
        /// Blocks on the body before the status check so a failure message carries the server's
        /// answer; an empty successful body gives null instead of a parse error.
        /// </summary>
        public static JToken Json(HttpResponseMessage response)
        {
            string body = response.Content.ReadAsStringAsync().Result;
            if (!response.IsSuccessStatusCode)
            {
                throw new InvalidOperationException(response.StatusCode + " " + body);
            }
            return string.IsNullOrEmpty(body) ? null : JToken.Parse(body);
        }

        /// <summary>
        /// GETs a route of the ThingsBoard stand-in as the tenant.
        /// </summary>
        public JToken ThingsBoard(string route)
        {
            var login = new StringContent(JsonConvert.SerializeObject(new { username = "tenant@thingsboard.org", password = "<TB_TENANT_PASSWORD>" }), Encoding.UTF8, "application/json");
            // The login response must carry a "token" field; a failed login throws inside Json
            // before the indexing.
            string token = Json(Hosts.PostAsync("thingsboard/api/auth/login", login).Result)["token"].ToString();
            var request = new HttpRequestMessage(HttpMethod.Get, "thingsboard/api/" + route);
            request.Headers.Add("X-Authorization", "Bearer " + token);
            HttpResponseMessage response = Hosts.SendAsync(request).Result;
            // A 404 becomes null so callers can test for absence; any other non-success status
            // throws through Json.
            return response.StatusCode == System.Net.HttpStatusCode.NotFound ? null : Json(response);
        }

        public void Dispose()
        {
            if (moto != null && !moto.HasExited)
            {
                moto.Kill();
                // Waits for the exit so the port is released before another fixture probes it.
                moto.WaitForExit();
            }
        }
    }
}
