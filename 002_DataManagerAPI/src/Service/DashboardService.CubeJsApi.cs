/*
 * Sends a query to the analytics service configured in system settings and hands back the raw HTTP
 * response. Each call posts one request, re-sends it while the service reports that results are
 * still being prepared, and throws if the final status is not OK. IsNullOrEmptyWithDefaultValue
 * then reads typed values out of rows from such responses, keyed by schema-qualified field names.
 */
using DataManagerAPI.Helpers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;
using System;
using System.Linq;
using System.Net;

namespace DataManagerAPI.Service
{
    public partial class DashboardService
    {
        public static IRestResponse CallCubeJsAPI(string encryptedAToken, bool bypassToken, string cubeSchema, dynamic dimensions, dynamic measures, dynamic filters, dynamic timeDimensions)
        {
            string cubeJsUrl = SystemSettingService.GetCubeJsUrl();
             
            // Anonymous object serialized as the JSON body: a multi query capped at 50000 rows,
            // with the caller's dynamic values passed through as given; cubeSchema is not used in
            // the request.
            var request = new { queryType = "multi", query = new { measures = measures, dimensions = dimensions, filters = filters, timeDimensions = timeDimensions, limit = 50000 } };

            var client = new RestClient(cubeJsUrl);
            client.Timeout = -1;

            var restRequest = new RestRequest(Method.POST);
            restRequest.AddHeader("Contant-Type", "application/json");

            IRestResponse response;
            // With bypassToken set, the shared token from Utility replaces the caller's token.
            if (bypassToken)
            {
                var ret = Utility.CubeJSByPassToken;
                restRequest.AddHeader("Authorization", "Bearer " + ret);
            }
            else
            {
                restRequest.AddHeader("Authorization", "Bearer " + encryptedAToken);
            }
            restRequest.AddJsonBody(request);
            response = client.Execute(restRequest);

            // Polling: while the reply is 200 but its body contains the "Continue wait" error,
            // wait one second and resend the same request; any other body or status ends the loop.
            while (response.StatusCode == HttpStatusCode.OK && response.Content.Contains("{\"error\":\"Continue wait\""))
            {
                System.Threading.Thread.Sleep(1000);
                response = client.Execute(restRequest);
            }

            if (response.StatusCode != HttpStatusCode.OK)
            {
                // Error detail is "" for an empty body, otherwise the JSON "error" field, or the
                // whole body when that field is null or empty.
                var res = response.Content.IsNullOrEmpty() ? "" : JsonConvert.DeserializeObject<JToken>(response.Content)["error"].IsNullOrEmpty() ? response.Content : JsonConvert.DeserializeObject<JToken>(response.Content)["error"];
                throw new Exception($"CubeJs StatusCode: {response.StatusCode.ToString()}, ResponseUri: {response.ResponseUri?.ToString()}, Error Message: {response.ErrorMessage}, Error Content: {res?.ToString()}");
            }

            return response;
        }

        /// <summary>
        /// Reads responseData["&lt;cubeSchema&gt;.&lt;data&gt;"], e.g. "Orders" and "count" give
        /// "Orders.count", and converts it to T; a missing or JSON-null value yields 0,
        /// default(DateTime) or "".
        /// </summary>
        public static dynamic IsNullOrEmptyWithDefaultValue<T>(string data, JToken responseData, string cubeSchema)
        {
            var defaultVal = typeof(T);
            if (defaultVal == typeof(double))
            {
                double ret = responseData[cubeSchema + "." + data].IsNullOrEmpty() ? 0 : responseData[cubeSchema + "." + data].Type.Equals(JTokenType.Null) ? 0 : responseData[cubeSchema + "." + data].ToObject<double>();
                return ret;
            }
            else if (defaultVal == typeof(long))
            {
                long ret = responseData[cubeSchema + "." + data].IsNullOrEmpty() ? 0 : responseData[cubeSchema + "." + data].Type.Equals(JTokenType.Null) ? 0 : responseData[cubeSchema + "." + data].ToObject<long>();
                return ret;
            }
            else if (defaultVal == typeof(int))
            {
                int ret = responseData[cubeSchema + "." + data].IsNullOrEmpty() ? 0 : responseData[cubeSchema + "." + data].Type.Equals(JTokenType.Null) ? 0 : responseData[cubeSchema + "." + data].ToObject<int>();
                return ret;
            }
            else if (defaultVal == typeof(DateTime))
            {
                // The token is written as compact JSON, its quotes are stripped, and
                // DateTime.Parse uses the current culture.
                DateTime ret = responseData[cubeSchema + "." + data].IsNullOrEmpty() ? default(DateTime) : responseData[cubeSchema + "." + data].Type.Equals(JTokenType.Null) ? default(DateTime) : DateTime.Parse(responseData[cubeSchema + "." + data].ToString(Formatting.None).Replace("\"", ""));
                return ret;
            }
            else
            {
                string ret = responseData[cubeSchema + "." + data].IsNullOrEmpty() ? "" : responseData[cubeSchema + "." + data].Type.Equals(JTokenType.Null) ? "" : responseData[cubeSchema + "." + data].ToString();
                return ret;
            }
        }
    }
}
