/*
 * Wraps a few Keycloak admin REST calls: looking up a user by name, reading a realm role and its
 * composites, and reading, adding and removing a user's realm role mappings. Each public method
 * builds a path relative to the realm's admin URL and passes it to Call. Call first fetches a
 * service-account token through GetAdminToken, then sends the request with any body serialized as
 * JSON. No token or client is kept between calls, so each admin call makes two HTTP requests. A
 * non-success response from either step becomes an exception that carries the status code and the
 * response body.
 */
using System;
using HelperUtility = DataManagerAPI.Helpers.Utility;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;

namespace FensaTix.v3.Domain.Objects
{
    /// <summary>
    /// Calls of Keycloak's admin REST API on the realm of Config.json's KeyCloakUserFrontUrl, signed in as the
    /// service-account client of KeyCloakAdminClientId / KeyCloakAdminClientSecret.
    /// </summary>
    internal static class KeycloakAdmin
    {
        /// <summary>
        /// The user of this user name, null when there is none.
        /// </summary>
        public static JObject FindUser(string username)
        {
            // The exact=true filter narrows the search, and an empty string is sent when username
            // is null. The response is parsed as an array of user representations.
            JArray users = JArray.Parse(Call(Method.GET, "users?exact=true&username=" + Uri.EscapeDataString(username ?? "")));
            // The match is checked again on the returned username, ignoring case, so only a user
            // of this name is taken; with no match FirstOrDefault gives null.
            return users.OfType<JObject>().FirstOrDefault(u => string.Equals((string)u["username"], username, StringComparison.OrdinalIgnoreCase));
        }

        public static JObject GetRole(string roleName)
        {
            // The role name is URL-escaped so that it forms a single path segment; an unknown role
            // surfaces as the exception thrown by Call.
            return JObject.Parse(Call(Method.GET, "roles/" + Uri.EscapeDataString(roleName)));
        }

        /// <summary>
        /// The roles that make up the role: its permissions.
        /// </summary>
        public static JArray GetRoleComposites(string roleName)
        {
            return JArray.Parse(Call(Method.GET, "roles/" + Uri.EscapeDataString(roleName) + "/composites"));
        }

        public static JArray GetUserRealmRoles(string userId)
        {
            // Keycloak's admin API expects the user's id here (the id field of a user
            // representation), not the user name.
            return JArray.Parse(Call(Method.GET, "users/" + userId + "/role-mappings/realm"));
        }

        public static void AddUserRealmRoles(string userId, JArray roles)
        {
            // The body is the array of role representations to map; Call serializes it to JSON.
            Call(Method.POST, "users/" + userId + "/role-mappings/realm", roles);
        }

        public static void RemoveUserRealmRoles(string userId, JArray roles)
        {
            // The DELETE carries the roles to unmap in its body, the same shape as the POST.
            Call(Method.DELETE, "users/" + userId + "/role-mappings/realm", roles);
        }

        private static string Call(Method method, string path, object body = null)
        {
            // The realm URL is read on every call and is expected to end with a slash, since path
            // and the token path are appended to it directly.
            string realmUrl = HelperUtility.GetKeyCloakUserFrontUrl();
            var request = new RestRequest(method);
            // A new token is requested for every call.
            request.AddHeader("Authorization", "Bearer " + GetAdminToken(realmUrl));
            if (body != null)
            {
                request.AddParameter("application/json", JsonConvert.SerializeObject(body), ParameterType.RequestBody);
            }
            // The admin base is derived from the realm URL: a URL of the form base/realms/name/
            // becomes base/admin/realms/name/, and path is appended to it.
            IRestResponse response = new RestClient(realmUrl.Replace("/realms/", "/admin/realms/") + path).Execute(request);
            if (!response.IsSuccessful)
            {
                // The message holds the method, the relative path, the numeric status and the
                // body, so a missing role reads like "Keycloak GET roles/x: 404 …".
                throw new Exception($"Keycloak {method} {path}: {(int)response.StatusCode} {response.Content}");
            }
            return response.Content;
        }

        private static string GetAdminToken(string realmUrl)
        {
            var request = new RestRequest(Method.POST);
            // Client-credentials grant: the configured client signs in as its own service account,
            // and the token carries the rights granted to that account.
            request.AddParameter("grant_type", "client_credentials");
            request.AddParameter("client_id", HelperUtility.GetThisServerDataManagerHostAddress("KeyCloakAdminClientId"));
            request.AddParameter("client_secret", HelperUtility.GetThisServerDataManagerHostAddress("KeyCloakAdminClientSecret"));
            IRestResponse response = new RestClient(realmUrl + "protocol/openid-connect/token").Execute(request);
            if (!response.IsSuccessful)
            {
                throw new Exception($"Keycloak sign-in: {(int)response.StatusCode} {response.Content}");
            }
            // Only access_token is read from the token response, because the token is used for a
            // single request.
            return (string)JObject.Parse(response.Content)["access_token"];
        }
    }
}
