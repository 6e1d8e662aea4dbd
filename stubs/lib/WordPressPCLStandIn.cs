// Stand-in for the WordPressPCL library (1.x API; not served): the members the program calls — WordPressClient with
// JWT login (the JWT plugin's jwt-auth/v1/token and token/validate routes) and CustomRequest.Get<T>, which GETs a
// route of the site's REST API and throws WPException with WordPress's error code and message on an error answer.
// It talks to the site over HTTP (RestSharp).
using System;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;
using WordPressPCL.Models;
using WordPressPCL.Models.Exceptions;

namespace WordPressPCL
{
    /// <summary>
    /// A client of one WordPress site's REST API (wordPressUri is the site's wp-json address).
    /// </summary>
    public class WordPressClient
    {
        private readonly string wordPressUri;
        private string jwToken;

        public WordPressClient(string wordPressUri, string defaultPath = "wp/v2/")
        {
            this.wordPressUri = wordPressUri.TrimEnd('/') + "/";
            CustomRequest = new CustomRequest(this);
        }

        public AuthMethod AuthMethod { get; set; }

        public CustomRequest CustomRequest { get; }

        /// <summary>
        /// Logs in with the JWT plugin and keeps the token for the authenticated requests.
        /// </summary>
        public async Task RequestJWToken(string username, string password)
        {
            var request = new RestRequest(Method.POST);
            request.AddParameter("username", username);
            request.AddParameter("password", password);
            IRestResponse response = await new RestClient(wordPressUri + "jwt-auth/v1/token").ExecuteAsync(request);
            jwToken = response.IsSuccessful ? JObject.Parse(response.Content)["token"]?.ToString() : null;
        }

        /// <summary>
        /// True when the site accepts the token got by RequestJWToken.
        /// </summary>
        public async Task<bool> IsValidJWToken()
        {
            if (string.IsNullOrEmpty(jwToken))
            {
                return false;
            }
            var request = new RestRequest(Method.POST);
            request.AddHeader("Authorization", "Bearer " + jwToken);
            IRestResponse response = await new RestClient(wordPressUri + "jwt-auth/v1/token/validate").ExecuteAsync(request);
            return response.IsSuccessful;
        }

        internal async Task<T> Get<T>(string route, bool embed, bool useAuth)
        {
            string url = wordPressUri + route.TrimStart('/');
            if (embed)
            {
                url += (url.Contains("?") ? "&" : "?") + "_embed";
            }
            var request = new RestRequest(Method.GET);
            if (useAuth && AuthMethod == AuthMethod.JWT && !string.IsNullOrEmpty(jwToken))
            {
                request.AddHeader("Authorization", "Bearer " + jwToken);
            }
            IRestResponse response = await new RestClient(url).ExecuteAsync(request);
            if (!response.IsSuccessful)
            {
                BadRequest error = null;
                try
                {
                    error = JsonConvert.DeserializeObject<BadRequest>(response.Content);
                }
                catch (JsonException)
                {
                }
                throw new WPException(error?.Message ?? response.StatusDescription ?? response.ErrorMessage, error);
            }
            return JsonConvert.DeserializeObject<T>(response.Content);
        }
    }

    /// <summary>
    /// Requests to any route of the site.
    /// </summary>
    public class CustomRequest
    {
        private readonly WordPressClient client;

        internal CustomRequest(WordPressClient client)
        {
            this.client = client;
        }

        public Task<T> Get<T>(string route, bool embed = false, bool useAuth = false)
        {
            return client.Get<T>(route, embed, useAuth);
        }
    }
}

namespace WordPressPCL.Models
{
    public enum AuthMethod
    {
        Basic,
        JWT
    }

    /// <summary>
    /// A WordPress REST error: code, message and data.
    /// </summary>
    public class BadRequest
    {
        [JsonProperty("code")]
        public string Name { get; set; }

        [JsonProperty("message")]
        public string Message { get; set; }

        [JsonProperty("data")]
        public object Data { get; set; }
    }
}

namespace WordPressPCL.Models.Exceptions
{
    /// <summary>
    /// An error answer of the site, with WordPress's error code and message.
    /// </summary>
    public class WPException : Exception
    {
        public WPException(string message, BadRequest requestData) : base(message)
        {
            RequestData = requestData;
        }

        public BadRequest RequestData { get; }
    }
}
