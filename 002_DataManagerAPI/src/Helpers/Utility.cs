using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DataManagerAPI.Databases.RetailCamControlPanel;
using DataManagerAPI.ViewModels;
using FensaTix.Utility.ViewModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;

namespace DataManagerAPI.Helpers
{
    /// <summary>
    /// Shared helpers of the program: the config folder, config files, logs and JSON text.
    /// </summary>
    public static class Utility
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
        public static string ThisDataManagerOdataInterface =>
            GetThisServerDataManagerHostAddress(IsLocalDebug() ? "Data_Manager_API_Server_Local" : "Data_Manager_API_Server") + "/rccp_odi";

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
        /// Appends (or writes) the content to a file under the given folder of the program's working directory.
        /// </summary>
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
        /// The date and time of a Unix timestamp in whole seconds since 1970-01-01 (the inverse of
        /// LoggingManagers' ConvertToTimestamp).
        /// </summary>
        public static DateTime ConvertToDateTime(long timestamp)
        {
            return new DateTime(1970, 1, 1, 0, 0, 0, 0).AddSeconds(timestamp);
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

        public static string ConvertModelToString(object model, bool indent = true)
        {
            return JsonConvert.SerializeObject(model, indent ? Formatting.Indented : Formatting.None);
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
