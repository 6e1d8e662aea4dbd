// Stands in for a mail server (none runs here): an SMTP listener on localhost, port SMTP_STANDIN_PORT (8925 unless set;
// Config.json's MailServer and the companies' Smtp* settings point at it). It speaks plain SMTP (EHLO/HELO, AUTH LOGIN
// and PLAIN taken as given, MAIL FROM, RCPT TO, DATA, RSET, NOOP, QUIT; STARTTLS is refused with 502) and keeps each mail
// (sender, recipients, raw message) in memory while it runs; GET /smtp/messages?to= gives back those sent to an address
// (all without ?to=).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Newtonsoft.Json.Linq;

namespace Stubs.Hosts
{
    public static class SmtpStandIn
    {
        private static readonly List<JObject> Mails = new List<JObject>();

        public static void Map(IEndpointRouteBuilder endpoints)
        {
            int port = int.TryParse(Environment.GetEnvironmentVariable("SMTP_STANDIN_PORT"), out int p) ? p : 8925;
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            var stop = new CancellationTokenSource();
            endpoints.ServiceProvider.GetRequiredService<IHostApplicationLifetime>().ApplicationStopping.Register(() =>
            {
                stop.Cancel();
                listener.Stop();
            });
            _ = Task.Run(async () =>
            {
                while (!stop.IsCancellationRequested)
                {
                    TcpClient client;
                    try
                    {
                        client = await listener.AcceptTcpClientAsync(stop.Token);
                    }
                    catch (Exception)
                    {
                        return;
                    }
                    _ = Task.Run(() => Serve(client));
                }
            });
            endpoints.MapGet("/smtp/messages", List);
        }

        private static Task List(HttpContext context)
        {
            string to = context.Request.Query["to"];
            lock (Mails)
            {
                context.Response.ContentType = "application/json";
                return context.Response.WriteAsync(new JArray(Mails.Where(m => string.IsNullOrEmpty(to)
                    || m["to"].Any(r => string.Equals((string)r, to, StringComparison.OrdinalIgnoreCase)))).ToString());
            }
        }

        private static async Task Serve(TcpClient client)
        {
            using (client)
            using (NetworkStream stream = client.GetStream())
            using (var reader = new StreamReader(stream, Encoding.UTF8))
            using (var writer = new StreamWriter(stream, new UTF8Encoding(false)) { NewLine = "\r\n", AutoFlush = true })
            {
                string from = null;
                var to = new List<string>();
                await writer.WriteLineAsync("220 localhost SMTP stand-in ready");
                string line;
                while ((line = await reader.ReadLineAsync()) != null)
                {
                    string command = line.Split(' ')[0].ToUpperInvariant();
                    switch (command)
                    {
                        case "EHLO":
                            await writer.WriteLineAsync("250-localhost");
                            await writer.WriteLineAsync("250-AUTH LOGIN PLAIN");
                            await writer.WriteLineAsync("250 8BITMIME");
                            break;
                        case "HELO":
                            await writer.WriteLineAsync("250 localhost");
                            break;
                        case "AUTH":
                            string[] parts = line.Split(' ');
                            if (parts.Length > 1 && parts[1].ToUpperInvariant() == "LOGIN")
                            {
                                if (parts.Length < 3)
                                {
                                    await writer.WriteLineAsync("334 VXNlcm5hbWU6");
                                    await reader.ReadLineAsync();
                                }
                                await writer.WriteLineAsync("334 UGFzc3dvcmQ6");
                                await reader.ReadLineAsync();
                            }
                            else if (parts.Length == 2)
                            {
                                // Any mechanism other than LOGIN is accepted without being
                                // checked, with one reply line read, whereas a real SMTP server
                                // answers 504 to a mechanism it does not offer.
                                await writer.WriteLineAsync("334 ");
                                await reader.ReadLineAsync();
                            }
                            await writer.WriteLineAsync("235 Authentication successful");
                            break;
                        case "MAIL":
                            // A MAIL sent while a transaction is already open starts a new
                            // transaction here and drops the recipients gathered so far, whereas a
                            // real SMTP server refuses a nested MAIL with 503.
                            from = Address(line);
                            to.Clear();
                            await writer.WriteLineAsync("250 OK");
                            break;
                        case "RCPT":
                            if (from == null)
                            {
                                await writer.WriteLineAsync("503 MAIL first");
                                break;
                            }
                            to.Add(Address(line));
                            await writer.WriteLineAsync("250 OK");
                            break;
                        case "DATA":
                            if (to.Count == 0)
                            {
                                await writer.WriteLineAsync("503 RCPT first");
                                break;
                            }
                            await writer.WriteLineAsync("354 End data with <CR><LF>.<CR><LF>");
                            var data = new StringBuilder();
                            while ((line = await reader.ReadLineAsync()) != null && line != ".")
                            {
                                data.Append(line.StartsWith("..") ? line.Substring(1) : line).Append("\r\n");
                            }
                            lock (Mails)
                            {
                                Mails.Add(new JObject { ["from"] = from, ["to"] = new JArray(to.ToArray()), ["data"] = data.ToString() });
                            }
                            from = null;
                            to.Clear();
                            await writer.WriteLineAsync("250 OK: queued");
                            break;
                        case "RSET":
                            from = null;
                            to.Clear();
                            await writer.WriteLineAsync("250 OK");
                            break;
                        case "NOOP":
                            await writer.WriteLineAsync("250 OK");
                            break;
                        case "QUIT":
                            await writer.WriteLineAsync("221 Bye");
                            return;
                        default:
                            await writer.WriteLineAsync("502 Command not implemented");
                            break;
                    }
                }
            }
        }

        private static string Address(string line)
        {
            int start = line.IndexOf('<');
            int end = line.IndexOf('>', start + 1);
            return start >= 0 && end > start ? line.Substring(start + 1, end - start - 1) : line.Substring(line.IndexOf(':') + 1).Trim();
        }
    }
}
