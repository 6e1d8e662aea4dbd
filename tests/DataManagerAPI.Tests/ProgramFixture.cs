using System;
using System.IdentityModel.Tokens.Jwt;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Claims;
using System.Text;
using DataManagerAPI.Databases;
using Microsoft.Extensions.Hosting;
using Microsoft.IdentityModel.Tokens;
using Newtonsoft.Json.Linq;
using Xunit;

namespace DataManagerAPI.Tests
{
    /// <summary>
    /// Starts the host stand-ins and the real program on http://localhost:8900 with the sample config, as the README's
    /// start command does; tests call the program over HTTP.
    /// </summary>
    public class ProgramFixture : IDisposable
    {
        private readonly IHost hosts;
        private readonly IHost program;

        public HttpClient Client { get; } = new HttpClient { BaseAddress = new Uri("http://localhost:8900/") };

        public ProgramFixture()
        {
            SampleConfig.Use();
            hosts = global::Stubs.Hosts.Program.CreateHostBuilder(new string[0]).Build();
            hosts.Start();
            program = Program.CreateHostBuilder(new string[0]).Build();
            program.Start();
        }

        /// <summary>
        /// A JWT signed with the sample config's secret, issuer and audience.
        /// </summary>
        public static string Jwt()
        {
            var jwt = Config.GetJwtToken();
            var token = new JwtSecurityToken(jwt.ValidIssuer, jwt.ValidAudience, new[] { new Claim(ClaimTypes.Name, "test") },
                expires: DateTime.UtcNow.AddMinutes(30),
                signingCredentials: new SigningCredentials(new SymmetricSecurityKey(Encoding.UTF8.GetBytes(jwt.Secret)), SecurityAlgorithms.HmacSha256));
            return new JwtSecurityTokenHandler().WriteToken(token);
        }

        /// <summary>
        /// The logs of a type that the log stand-in (stubs/hosts/LogStandIn.cs) has been sent while it runs.
        /// </summary>
        public static JArray StandInLogs(string logType)
        {
            using var client = new HttpClient();
            return JArray.Parse(client.GetStringAsync("http://localhost:8901/Log?logType=" + logType).Result);
        }

        public HttpClient Authorized()
        {
            var client = new HttpClient { BaseAddress = Client.BaseAddress };
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Jwt());
            return client;
        }

        public void Dispose()
        {
            program.StopAsync().GetAwaiter().GetResult();
            hosts.StopAsync().GetAwaiter().GetResult();
            program.Dispose();
            hosts.Dispose();
        }
    }

    [CollectionDefinition("Program")]
    public class ProgramCollection : ICollectionFixture<ProgramFixture>
    {
    }
}
