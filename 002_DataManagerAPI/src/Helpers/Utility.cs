using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using DataManagerAPI.Databases.RetailCamControlPanel;
using DataManagerAPI.Service;
using DataManagerAPI.ViewModels;
using FensaTix.Utility.ViewModel;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;

namespace DataManagerAPI.Helpers
{
    /// <summary>
    /// Shared helpers of the program: the config folder, config files, logs and JSON text.
    /// </summary>
    public static partial class Utility
    {
        /// <summary>
        /// The environment variable that names the folder holding Config.json.
        /// </summary>
        public const string ConfigDirSetting = "RetailCamModulesConfigDir";

        /// <summary>
        /// The program's folder (its working directory, which is also its content root).
        /// </summary>
        public static string DataManagerApiPath => Directory.GetCurrentDirectory();

        /// <summary>
        /// The program's own OData route (rccp_odi), at the address Config.json gives for this server.
        /// </summary>
        public static string ThisDataManagerOdataInterface => ThisDataManagerHost + "/rccp_odi";

        /// <summary>
        /// This server's address, as Config.json gives it.
        /// </summary>
        private static string ThisDataManagerHost =>
            GetThisServerDataManagerHostAddress(IsLocalDebug() ? "Data_Manager_API_Server_Local" : "Data_Manager_API_Server");

        /// <summary>
        /// The program's folder with a trailing separator.
        /// </summary>
        public static string Root()
        {
            return DataManagerApiPath + Path.DirectorySeparatorChar;
        }

        public static bool IsLocalDebug()
        {
            return LoggingManagers.Helper.Utilities.IsLocalDebug();
        }

        /// <summary>
        /// The folder of Config.json, with a trailing separator so that callers can append the file name.
        /// </summary>
        public static string RetailCamModulesConfigDirPath()
        {
            string dir = Environment.GetEnvironmentVariable(ConfigDirSetting);
            if (string.IsNullOrEmpty(dir))
            {
                dir = Path.Combine(Directory.GetCurrentDirectory(), "RetailCamModulesConfig");
            }
            return dir.EndsWith(Path.DirectorySeparatorChar) ? dir : dir + Path.DirectorySeparatorChar;
        }

        /// <summary>
        /// Reads one setting of Config.json; the host given is the answer when the file has none.
        /// </summary>
        public static string GetThisServerDataManagerHostAddress(string key, string host = null)
        {
            string value = ReadConfigSetting(key);
            return string.IsNullOrEmpty(value) ? host ?? "" : value;
        }

        /// <summary>
        /// The Keycloak realm address (ending in "/") from the KeyCloakUserFrontUrl setting of Config.json.
        /// </summary>
        public static string GetKeyCloakUserFrontUrl()
        {
            return ReadConfigSetting("KeyCloakUserFrontUrl") ?? "";
        }

        private static string ReadConfigSetting(string key)
        {
            string path = IsLocalDebug() ? @"C:\RetailCamModulesConfig\Config.json" : RetailCamModulesConfigDirPath() + "Config.json";
            return JObject.Parse(File.ReadAllText(path))[key]?.ToString();
        }

        /// <summary>
        /// GETs the address and reads the JSON answer into T (default when the call fails).
        /// </summary>
        public static T GetModelFromAPICall<T>(string url)
        {
            IRestResponse response = new RestClient(url).Execute(new RestRequest(Method.GET));
            return response.IsSuccessful ? JsonConvert.DeserializeObject<T>(response.Content) : default;
        }

        /// <summary>
        /// Creates the folder and any missing parents; Windows separators are read as folder separators.
        /// </summary>
        public static void CreateMultipleDirectoryIfNotExists(string path)
        {
            Directory.CreateDirectory(path.Replace('\\', '/'));
        }

        /// <summary>
        /// This server's GUID, from the ServerIdentifications table.
        /// </summary>
        public static string getCurrentServerGUID()
        {
            return GetServerGuid();
        }

        /// <summary>
        /// A date and time text (with or without a zone) as UTC.
        /// </summary>
        public static DateTime ConvertToDateTIme(string value)
        {
            return DateTime.Parse(value, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal);
        }

        /// <summary>
        /// Sends the message to the Pulsar topic of the PulsarServerAddress setting (held on this machine by the producer
        /// stand-in); Data is the message's id.
        /// </summary>
        public static Task<ResponseWithDataVM<DotPulsar.MessageId>> SendByPulsarClient(string topic, string message, string mode = "default")
        {
            var result = new ResponseWithDataVM<DotPulsar.MessageId>();
            try
            {
                result.Data = Stubs.PulsarProducerStandIn.Send(SystemSettingService.GetPulsarInterfaceUrl(), topic, message);
                result.IsSuccessful = true;
            }
            catch (Exception ex)
            {
                result.ErrorMessage = ex.GetExceptionDetails();
            }
            return Task.FromResult(result);
        }

        /// <summary>
        /// A run id of the DAG for one item of this server: "{dagId}_{server GUID}_{ITEM ID}_{UTC time}", so that runs can
        /// be found again by item and server.
        /// </summary>
        public static string GenerateRunDagId(string dagId, string id)
        {
            return $"{dagId}_{getCurrentServerGUID()}_{id.ToUpper()}_{DateTime.UtcNow:yyyyMMddHHmmssfff}";
        }

        public static ResponseVM TriggerAirflowDAG(string dagId, string payloadJson)
        {
            return CallAirflow(Method.POST, $"api/v1/dags/{dagId}/dagRuns", payloadJson);
        }

        /// <summary>
        /// The DAG's runs; Message holds Airflow's JSON answer.
        /// </summary>
        public static ResponseVM GetDagRuns(string dagId)
        {
            return CallAirflow(Method.GET, $"api/v1/dags/{dagId}/dagRuns", null);
        }

        public static ResponseVM DeleteAirflowDag(string dagId, string dagRunId)
        {
            return CallAirflow(Method.DELETE, $"api/v1/dags/{dagId}/dagRuns/{dagRunId}", null);
        }

        /// <summary>
        /// A call to Airflow's REST API at the address and sign-in of the AirflowDetails setting; Message holds the answer.
        /// </summary>
        private static ResponseVM CallAirflow(Method method, string path, string body)
        {
            var result = new ResponseVM();
            try
            {
                UrlAccessVM airflow = SystemSettingService.GetAirflowDetails();
                var request = new RestRequest(method);
                request.AddHeader("Authorization", "Basic " + Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(airflow.UserName + ":" + airflow.Password)));
                if (body != null)
                {
                    request.AddParameter("application/json", body, ParameterType.RequestBody);
                }
                IRestResponse response = new RestClient(airflow.Url + path).Execute(request);
                result.IsSuccessful = response.IsSuccessful;
                result.Message = response.Content;
                result.ErrorMessage = response.IsSuccessful ? null : response.StatusCode + " " + response.ErrorMessage;
            }
            catch (Exception ex)
            {
                result.ErrorMessage = ex.GetExceptionDetails();
            }
            return result;
        }

        /// <summary>
        /// Forwards the caller's query string ($filter, $select, $orderby, $top, $skip, $count, …) to the set on the program's
        /// own rccp_odi route.
        /// </summary>
        public static IRestResponse QueryOdata(this HttpRequest request, string set)
        {
            return CallOdata(request, Method.GET, set + request.QueryString.Value, null);
        }

        /// <summary>
        /// Posts the caller's body to the set on rccp_odi.
        /// </summary>
        public static IRestResponse PostOdataEntity(HttpRequest request, string set)
        {
            string body = new StreamReader(request.Body).ReadToEnd();
            return CallOdata(request, Method.POST, set, body);
        }

        /// <summary>
        /// Patches the row of the set whose Id the entity carries with the entity's members.
        /// </summary>
        public static IRestResponse PatchOdataEntity(HttpRequest request, string set, object entity)
        {
            JObject json = JObject.FromObject(entity);
            return CallOdata(request, Method.PATCH, $"{set}({OdataKey(json)})", json.ToString(Formatting.None));
        }

        /// <summary>
        /// Deletes the row of the set whose Id the JSON entity carries.
        /// </summary>
        public static IRestResponse DeleteOdataEntity(HttpRequest request, string set, string entityJson)
        {
            return CallOdata(request, Method.DELETE, $"{set}({OdataKey(JObject.Parse(entityJson))})", null);
        }

        private static string OdataKey(JObject entity)
        {
            return entity.GetValue("Id", StringComparison.OrdinalIgnoreCase).ToString();
        }

        /// <summary>
        /// A call of the program to its own rccp_odi route, with the caller's JWT, else one from the program's sign-in.
        /// </summary>
        private static IRestResponse CallOdata(HttpRequest request, Method method, string path, string body)
        {
            string authorization = request.Headers["Authorization"];
            if (string.IsNullOrEmpty(authorization))
            {
                authorization = "Bearer " + GetModelFromAPICall<JwtTokenVM>(ThisDataManagerHost + "/Account/AuthorizeUser?internalToken=INTERNAL_TOKEN_PLACEHOLDER")?.jwtToken;
            }
            var odataRequest = new RestRequest(method);
            odataRequest.AddHeader("Authorization", authorization);
            if (body != null)
            {
                odataRequest.AddParameter("application/json", body, ParameterType.RequestBody);
            }
            return new RestClient(ThisDataManagerOdataInterface + "/" + path).Execute(odataRequest);
        }

        /// <summary>
        /// Sends the call that the payload describes and gives its response.
        /// </summary>
        public static IRestResponse CallApi(ApiPayload payload)
        {
            var client = new RestClient(payload.URL);
            var request = new RestRequest(payload.Method);
            payload.HeaderList?.ForEach(h => request.AddHeader(h.Name, h.Value));
            payload.ParameterList?.ForEach(p => request.AddParameter(p.Name, p.Value, p.Type));
            return client.Execute(request);
        }

        /// <summary>
        /// The caller of a request: the AccessToken header when given, else the AToken header; null when neither
        /// is given or decodes.
        /// </summary>
        public static AccessToken DecryptHexAccessToken(string accessToken, string aToken, string unused = "")
        {
            return !string.IsNullOrEmpty(accessToken) ? DecryptAToken(accessToken) : DecryptAToken(aToken);
        }

        /// <summary>
        /// Decodes a token as IAMModule.IdentityService does: hex of the Unicode text of the JSON AccessToken.
        /// </summary>
        public static AccessToken DecryptAToken(string token)
        {
            if (string.IsNullOrEmpty(token))
            {
                return null;
            }
            try
            {
                return JsonConvert.DeserializeObject<AccessToken>(IAMModule.IdentityService.Convert_HexvalueToStringvalue(token, System.Text.Encoding.Unicode));
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Appends (or writes) the content to a file under the given folder of the program's working directory.
        /// </summary>
        public static void WriteLogs(string content, string folder, string fileName, bool append)
        {
            string dir = Path.Combine(Directory.GetCurrentDirectory(), folder.Replace('\\', '/'));
            Directory.CreateDirectory(dir);
            string path = Path.Combine(dir, fileName);
            if (append)
            {
                File.AppendAllText(path, content + Environment.NewLine);
            }
            else
            {
                File.WriteAllText(path, content);
            }
        }

        /// <summary>
        /// This server's GUID: the Guid of its ServerIdentifications row (null when the table has none).
        /// </summary>
        public static string GetServerGuid()
        {
            using (var db = new RetailCamControlPanelContext())
            {
                return db.ServerIdentifications.Select(s => s.Guid).FirstOrDefault();
            }
        }

        /// <summary>
        /// The message of the exception and of each inner one, outermost first, as a response's message;
        /// called both as Utility.ProcessExceptionDetails(ex) and as ex.ProcessExceptionDetails().
        /// </summary>
        public static string ProcessExceptionDetails(this Exception exception)
        {
            var messages = new List<string>();
            for (Exception e = exception; e != null; e = e.InnerException)
            {
                messages.Add(e.Message);
            }
            return string.Join(" --> ", messages);
        }

        public static string ConvertModelToString(object model, bool isFormat = true)
        {
            return JsonConvert.SerializeObject(model, isFormat ? Formatting.Indented : Formatting.None);
        }

        /// <summary>
        /// The folder under Root() that holds the data sync files, one subfolder per server.
        /// </summary>
        public static string DataSyncFilePath => Root() + "DataSync" + Path.DirectorySeparatorChar;

        /// <summary>
        /// The address at which the files under Root() are fetched (the CentralServerControlUrl setting of Config.json).
        /// </summary>
        public static string CentralServerControlUrl => GetThisServerDataManagerHostAddress("CentralServerControlUrl");

        /// <summary>
        /// Writes the content to name.extension in the folder (created when missing; Windows separators are read as
        /// folder separators) and gives the file's path.
        /// </summary>
        public static string WriteToFile(string fileName, string content, string extension, string directory)
        {
            CreateMultipleDirectoryIfNotExists(directory);
            string path = Path.Combine(directory.Replace('\\', '/'), fileName + "." + extension);
            File.WriteAllText(path, content);
            return path;
        }

        /// <summary>
        /// Reads a JSON file into one object or a list of them.
        /// </summary>
        public class ConvertFileContentToObjects<T>
        {
            public T MapContentToObject(string path)
            {
                return JsonConvert.DeserializeObject<T>(File.ReadAllText(path));
            }

            public List<T> MapContentToObjects(string path)
            {
                return JsonConvert.DeserializeObject<List<T>>(File.ReadAllText(path));
            }
        }
    }
}
