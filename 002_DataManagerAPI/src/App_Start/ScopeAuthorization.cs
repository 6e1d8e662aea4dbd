/*
 * Action filter that guards an action by scope. It reads the Authorization header and posts it to
 * the Keycloak token endpoint to exchange it for an RPT, using the uma-ticket grant with audience
 * "rccp". It then reads the "authorization" claim of the returned JWT and collects the scopes
 * listed for the resource named "AllResources". The action runs only if the scope passed to the
 * attribute is among them. Any failure in the exchange or parsing leaves the scope list empty, so
 * the request gets 401.
 */
using DataManagerAPI.Helpers;
using FensaTix.Utility.ViewModel;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.IdentityModel.Tokens;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;
using System;
using System.Collections.Generic;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Net;
using Utility = DataManagerAPI.Helpers.Utility;

namespace DataManagerAPI.App_Start
{
    public class ScopeAuthorization : ActionFilterAttribute
    {
        readonly string _ScopeName = "";

        public ScopeAuthorization(string ScopeName)
        {
            _ScopeName = ScopeName;
        }

        public override void OnActionExecuting(ActionExecutingContext context)
        {
            // Keys are compared with ==, an exact ordinal match. A missing header gives a default
            // StringValues, which converts to null and fails the check below.
            var accessToken = context.HttpContext.Request.Headers.Where(w => w.Key == "Authorization").Select(s => s.Value).FirstOrDefault();

            if (string.IsNullOrEmpty(accessToken))
            {
                // Assigning Result in OnActionExecuting short-circuits the pipeline, so the action
                // never runs and the client gets 401.
                context.Result = new UnauthorizedResult();
            }
            else
            {
                string SScope = _ScopeName;
                // Each request makes a round trip to the token endpoint here; no scopes are cached
                // between requests.
                bool HasScope_check1 = HasScope(_ScopeName, accessToken);

                if (!HasScope_check1)
                {
                    context.Result = new UnauthorizedResult();
                }
            }
        }

        public List<string> GetKeyCloakScope(string accessToken)
        {
            List<string> Scopes = new List<string>();
            try
            {
                // Strips a leading "Bearer " in any letter case; 7 is its length. For example,
                // "bearer abc " becomes "abc". A token without the prefix is passed through as
                // given.
                string BearerTokenString = accessToken != null && accessToken.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? accessToken.Substring(7).Trim() : accessToken;

                // The path is appended with no separator, so the configured front URL must end in
                // "/".
                string token_url = Utility.GetKeyCloakUserFrontUrl() + "protocol/openid-connect/token";
                //Get RPT token
                var tokenResponse = Utility.CallApi(new ApiPayload()
                {
                    Method = Method.POST,
                    URL = token_url,
                    HeaderList = new List<ApiHeader>
                    {
                        new ApiHeader(){
                            Name = "Authorization",
                            Value = "Bearer " + BearerTokenString
                        },
                        new ApiHeader(){
                            Name = "Content-Type",
                            Value = "application/x-www-form-urlencoded"
                        },
                    },
                    ParameterList = new List<ApiParameter>
                    {

                        new ApiParameter()
                        {
                            Name = "grant_type",
                            Value = "urn:ietf:params:oauth:grant-type:uma-ticket",
                            Type = ParameterType.GetOrPost
                        },
                        new ApiParameter()
                        {
                            Name = "audience",
                            Value = "rccp",
                            Type = ParameterType.GetOrPost
                        }
                    }
                });
                // Only a 200 with a non-empty body is parsed. Any other response leaves Scopes
                // empty, and HasScope then returns false.
                if (tokenResponse.StatusCode == HttpStatusCode.OK && !string.IsNullOrEmpty(tokenResponse.Content))
                {
                    // If the response has no access_token, SelectToken returns null and ToString
                    // throws. The catch below turns that into an empty scope list.
                    string RPTtoken = JObject.Parse(tokenResponse.Content).SelectToken("$.access_token").ToString();
                    JwtSecurityTokenHandler handler = new JwtSecurityTokenHandler();
                    SecurityToken securityToken = handler.ReadToken(RPTtoken);
                    JwtSecurityToken jwtSecurityToken = (securityToken as JwtSecurityToken);
                    // A token without an "authorization" claim makes FirstOrDefault return null,
                    // and .Value throws into the catch.
                    string AuthorizationString = jwtSecurityToken.Claims.Where(w => w.Type == "authorization").FirstOrDefault().Value;
                    if (!string.IsNullOrEmpty(AuthorizationString))
                    {
                        // The filter picks the permission whose rsname is AllResources. For
                        // example,
                        // {"permissions":[{"rsname":"AllResources","scopes":["read","write"]}]}
                        // yields ["read","write"]. If several permissions match, SelectToken
                        // throws and the list stays empty.
                        Scopes = JsonConvert.DeserializeObject<List<string>>(JObject.Parse(AuthorizationString).SelectToken("$.permissions.[?(@.rsname=='AllResources')].scopes").ToString());
                    }
                }
            }
            catch (Exception ex)
            {

            }

            return Scopes;

        }

        /// <summary>
        /// Fetches the scopes on every call and tests for an exact, case-sensitive match. An empty
        /// list, which is what any failure produces, always gives false.
        /// </summary>
        public bool HasScope(string accessScope, string accessToken)
        {
            bool Flag = false;
            List<string> Scopes = GetKeyCloakScope(accessToken);

            Flag = Scopes.Where(w => w == accessScope).Any();

            return Flag;
        }

    }


}
