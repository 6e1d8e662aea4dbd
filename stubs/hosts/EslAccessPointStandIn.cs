// Stands in for the counters that serve as access points of the electronic shelf labels (no such device here), at the
// address of the SystemSettings row EslAccessPointURL: POST /esl/{counterSerial}/tags takes a label's image command
// (TagSerial, ChipSerial, Command, TagByteString as hex) and keeps the last one of each label while it runs;
// GET /esl/{counterSerial}/tags/{tagSerial} gives it back. A command without a label or with a byte string that is not
// hex is refused with 400.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Stubs.Hosts
{
    public static class EslAccessPointStandIn
    {
        // "counterSerial/tagSerial" -> last command
        private static readonly ConcurrentDictionary<string, JObject> Labels = new ConcurrentDictionary<string, JObject>();

        public static void Map(IEndpointRouteBuilder endpoints)
        {
            endpoints.MapPost("/esl/{counterSerial}/tags", PushImage);
            endpoints.MapGet("/esl/{counterSerial}/tags/{tagSerial}", GetImage);
        }

        private static async Task PushImage(HttpContext context)
        {
            string counterSerial = (string)context.Request.RouteValues["counterSerial"];
            JObject command;
            try
            {
                command = JObject.Parse(await new StreamReader(context.Request.Body).ReadToEndAsync());
            }
            catch (JsonException exception)
            {
                await Refuse(context, exception.Message);
                return;
            }
            string tagSerial = command["TagSerial"]?.ToString();
            string byteString = command["TagByteString"]?.ToString() ?? "";
            if (string.IsNullOrEmpty(tagSerial))
            {
                await Refuse(context, "TagSerial is missing");
                return;
            }
            if (byteString.Length == 0 || byteString.Length % 2 != 0 || !Regex.IsMatch(byteString, "^[0-9A-Fa-f]+$"))
            {
                await Refuse(context, "TagByteString is not a hex byte string");
                return;
            }
            command["ReceivedDateTime"] = DateTime.UtcNow;
            Labels[counterSerial + "/" + tagSerial] = command;
            context.Response.ContentType = "application/json";
            await context.Response.WriteAsync(new JObject { ["TagSerial"] = tagSerial, ["Bytes"] = byteString.Length / 2 }.ToString(Formatting.None));
        }

        private static async Task GetImage(HttpContext context)
        {
            string key = context.Request.RouteValues["counterSerial"] + "/" + context.Request.RouteValues["tagSerial"];
            if (!Labels.TryGetValue(key, out JObject command))
            {
                context.Response.StatusCode = StatusCodes.Status404NotFound;
                return;
            }
            context.Response.ContentType = "application/json";
            await context.Response.WriteAsync(command.ToString(Formatting.None));
        }

        private static async Task Refuse(HttpContext context, string error)
        {
            context.Response.StatusCode = StatusCodes.Status400BadRequest;
            await context.Response.WriteAsync(error);
        }
    }
}
