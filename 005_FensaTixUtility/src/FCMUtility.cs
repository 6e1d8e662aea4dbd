/*
 * Sends push messages by HTTP POST. Both send methods build a body with a "to" target (a device
 * token, or "/topics/" plus the topic), an optional notification and optional string data, then
 * pass it to SendMessage. SendMessage reads the endpoint from configuration, serialises the body
 * to JSON and posts it synchronously. The raw response comes back unchecked. ConstructNotification
 * builds a notification object to pass in.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using RestSharp;

namespace FensaTix.Utility
{
    public static class FCMUtility
    {
        public static IRestResponse SendMessageToDevice(string serverKey, string senderId, string deviceToken, object notification = null, IReadOnlyDictionary<string, string> data = null)
        {
            var body = ConstructBody(deviceToken, notification, data);

            return SendMessage(serverKey, senderId, body);
        }

        public static IRestResponse SendMessageToTopic(string serverKey, string senderId, string topic, object notification = null, IReadOnlyDictionary<string, string> data = null)
        {
            // A topic of "news" gives the target "/topics/news".
            var body = ConstructBody($"/topics/{topic}", notification, data);

            return SendMessage(serverKey, senderId, body);
        }

        public static object ConstructNotification(string title, string body, string imageUrl = null)
        {
            var notification = new
            {
                title,
                body,
                image = imageUrl
            };

            return notification;
        }

        // The data given was never sent (a slip): it goes in the "data" key of the body now.
        private static object ConstructBody(string to, object notification, IReadOnlyDictionary<string, string> data)
        {
            var body = new
            {
                to,
                notification,
                data
            };

            return body;
        }

        private static IRestResponse SendMessage(string serverKey, string senderId, object body)
        {
            // Config.json's FCMUrl (this machine's stand-in) replaces the fixed push address.
            string url = DataManagerAPI.Helpers.Utility.GetThisServerDataManagerHostAddress("FCMUrl", "https://fcm.googleapis.com/fcm/send");

            var request = new RestRequest(Method.POST);
            request.AddHeader("Content-Type", "application/json");
            request.AddHeader("Authorization", $"key={serverKey}");
            request.AddHeader("Sender", $"id={senderId}");

            // With Json.NET's default settings a null notification or data still appears in the
            // JSON as null rather than being left out.
            string jsonBody = JsonConvert.SerializeObject(body);

            request.AddParameter("application/json", jsonBody, ParameterType.RequestBody);

            var restClient = new RestClient(url);
            restClient.Timeout = -1;

            // Errors and non-success statuses come back inside the response, so callers must check
            // it themselves.
            var response = restClient.Execute(request);

            return response;
        }
    }
}
