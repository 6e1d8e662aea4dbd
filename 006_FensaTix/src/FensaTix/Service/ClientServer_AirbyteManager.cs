using System.Threading.Tasks;
using Newtonsoft.Json;
using RestSharp;
using Service.ViewModel;
using HelperUtility = DataManagerAPI.Helpers.Utility;

namespace FensaTix.Service
{
    /// <summary>
    /// Reads sync jobs and connections from the Airbyte config API, at the host and with the login of Config.json's
    /// AirByteCredentialDetails.
    /// </summary>
    public static class ClientServer_AirbyteManager
    {
        private static AirByteCredentialDetails GetCredentialDetails()
        {
            return JsonConvert.DeserializeObject<AirByteCredentialDetails>(HelperUtility.GetThisServerDataManagerHostAddress("AirByteCredentialDetails"));
        }

        private static async Task<T> PostAsync<T>(string route, object body)
        {
            AirByteCredentialDetails credential = GetCredentialDetails();
            var client = new RestClient(credential.Host.TrimEnd('/') + "/api/v1/" + route);
            client.Authenticator = new RestSharp.Authenticators.HttpBasicAuthenticator(credential.Username, credential.Password);
            var request = new RestRequest(Method.POST);
            request.AddHeader("Content-Type", "application/json");
            request.AddParameter("application/json", JsonConvert.SerializeObject(body), ParameterType.RequestBody);
            IRestResponse response = await client.ExecuteAsync(request);
            return response.IsSuccessful ? JsonConvert.DeserializeObject<T>(response.Content) : default;
        }

        /// <summary>
        /// The job with this id (null when Airbyte has none or refuses).
        /// </summary>
        public static Task<AirbyteJobVM> GetAirbyteJob(long jobId)
        {
            return PostAsync<AirbyteJobVM>("jobs/get", new { id = jobId });
        }

        /// <summary>
        /// The connection with this id (null when Airbyte has none or refuses).
        /// </summary>
        public static Task<AirbyteConnectionVM> GetConnection(string connectionId)
        {
            return PostAsync<AirbyteConnectionVM>("connections/get", new { connectionId });
        }
    }
}
