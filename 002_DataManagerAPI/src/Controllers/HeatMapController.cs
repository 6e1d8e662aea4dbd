/*
 * Serves heat-map and footfall data through four anonymous POST actions that do their own token
 * check instead of framework authorization. Each action reads the AccessToken and AToken headers
 * and decrypts them with Utility.DecryptHexAccessToken. It then checks that the required JSON
 * properties exist and delegates to one HeatMapService. Errors are reported inside the ApiResponse
 * body: Status carries 401, 400 or 502, while the HTTP status itself stays at the framework
 * default for a returned object.
 */
using System;
using System.Net.Http;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json.Linq;
using DataManagerAPI.Databases.RetailCamControlPanel;
using DataManagerAPI.Helpers;
using DataManagerAPI.Service;
using DataManagerAPI.ViewModels;
using DataManagerAPI.EnumItem;
using Microsoft.AspNetCore.SignalR;
using Microsoft.AspNetCore.Authorization;
using ApiResponse = VelbeMex.ViewModel.ApiResponse;

namespace DataManagerAPI.Controllers
{
    [ApiController]
    [Route("api/v1/[action]")]
    public class HeatMapController : ControllerBase
    {
        /// <summary>
        /// Shared by all four actions; built per controller instance over a context constructed
        /// here, not one supplied by the container.
        /// </summary>
        private readonly HeatMapService heatMapService;

        public HeatMapController(IAirflowService airflowService)
        {
            this.heatMapService = new HeatMapService(new RetailCamControlPanelContext());
        }

        [AllowAnonymous]
        [HttpPost]
        public ApiResponse FloorPlanHeatMapAggregation([FromBody] JToken requestBody)
        {
            ApiResponse apiResponse = new ApiResponse();
            try
            {

                #region header validation
                string accesstoken = Request.Headers["AccessToken"];
                string atoken = Request.Headers["AToken"];
                var decryptedAccessToken = Utility.DecryptHexAccessToken(accesstoken, atoken);
                // Unlike the other actions, this one also requires the decrypted token's Role to
                // be exactly "superadmin"; string.Equals is case-sensitive here, so "SuperAdmin"
                // gets the same 401 response.
                if (decryptedAccessToken == null || !decryptedAccessToken.Role.Equals("superadmin"))
                {
                    apiResponse.Status = (int)System.Net.HttpStatusCode.Unauthorized;
                    apiResponse.Error = "Unauthorized.";
                    apiResponse.Message = "Invalid Access Token.";
                    return apiResponse;
                }
                #endregion


                #region body validation.
                if (requestBody["dateTime"].IsNullOrEmpty())
                {
                    apiResponse.Status = (int)System.Net.HttpStatusCode.BadRequest;
                    apiResponse.Error = "BadRequest.";
                    apiResponse.Message = "Invalid Body.";
                    return apiResponse;
                }
                #endregion

                // The dateTime token is written as compact JSON and every double quote is removed,
                // so a string "x" becomes x and an array ["a","b"] becomes [a,b] before reaching
                // the service.
                apiResponse = heatMapService.FloorPlanHeatMapAggregation(requestBody["dateTime"].ToString(Newtonsoft.Json.Formatting.None).Replace("\"", ""));
            }
            catch (Exception ex)
            {
                // Reached for any exception, including failures inside token decryption or body
                // indexing; apiResponse is still the object created above, because the service
                // result is assigned only when the call returns.
                apiResponse.Status = (int)System.Net.HttpStatusCode.BadGateway;
                apiResponse.Error = "Bad Gateway";
                apiResponse.Message = Utility.ProcessExceptionDetails(ex);
            }
            return apiResponse;
        }




        [AllowAnonymous]
        [HttpPost]
        public ApiResponse LoadHeatmapDataV2([FromBody] JToken requestBody)
        {
            ApiResponse apiResponse = new ApiResponse();
            try
            {
                #region header validation
                string accesstoken = Request.Headers["AccessToken"];
                string atoken = Request.Headers["AToken"];
                var decryptedAccessToken = Utility.DecryptHexAccessToken(accesstoken, atoken);
                // Only the presence of a decrypted token is checked here; no role is required.
                if (decryptedAccessToken == null)
                {
                    apiResponse.Status = (int)System.Net.HttpStatusCode.Unauthorized;
                    apiResponse.Error = "Unauthorized.";
                    apiResponse.Message = "Invalid Access Token.";
                    return apiResponse;
                }
                #endregion

                #region body validation.
                // The || stops before indexing into query when it is missing, so filters is read
                // only once query exists.
                if (requestBody["query"].IsNullOrEmpty() || requestBody["query"]["filters"].IsNullOrEmpty())
                {
                    apiResponse.Status = (int)System.Net.HttpStatusCode.BadRequest;
                    apiResponse.Error = "BadRequest.";
                    apiResponse.Message = "Invalid Body.";
                    return apiResponse;
                }
                #endregion

                // The raw AToken header, not the decrypted token, is passed on to the service.
                apiResponse = heatMapService.LoadHeatmapDataV2(requestBody, atoken);
            }
            catch (Exception ex)
            {
                apiResponse.Status = (int)System.Net.HttpStatusCode.BadGateway;
                apiResponse.Error = "Bad Gateway";
                apiResponse.Message = Utility.ProcessExceptionDetails(ex);
            }

            return apiResponse;
        }


        [AllowAnonymous]
        [HttpPost]
        public ApiResponse LoadHeatmapData([FromBody] JToken requestBody)
        {
            ApiResponse apiResponse = new ApiResponse();
            try
            {
                #region header validation
                string accesstoken = Request.Headers["AccessToken"];
                string atoken = Request.Headers["AToken"];
                var decryptedAccessToken = Utility.DecryptHexAccessToken(accesstoken, atoken);
                if (decryptedAccessToken == null)
                {
                    apiResponse.Status = (int)System.Net.HttpStatusCode.Unauthorized;
                    apiResponse.Error = "Unauthorized.";
                    apiResponse.Message = "Invalid Access Token.";
                    return apiResponse;
                }
                #endregion

                #region body validation.
                // All four properties must be present; the first missing one short-circuits the
                // check, and the same generic 400 message is returned whichever one it was.
                if (requestBody["floorPlanId"].IsNullOrEmpty() || requestBody["selectedDate"].IsNullOrEmpty() || requestBody["startTime"].IsNullOrEmpty() || requestBody["endTime"].IsNullOrEmpty())
                {
                    apiResponse.Status = (int)System.Net.HttpStatusCode.BadRequest;
                    apiResponse.Error = "BadRequest.";
                    apiResponse.Message = "Invalid Body.";
                    return apiResponse;
                }
                #endregion

                // Whatever ApiResponse the service builds is returned as-is, replacing the empty
                // one created above.
                apiResponse = heatMapService.LoadHeatmapData(requestBody, atoken);
            }
            catch (Exception ex)
            {
                apiResponse.Status = (int)System.Net.HttpStatusCode.BadGateway;
                apiResponse.Error = "Bad Gateway";
                apiResponse.Message = Utility.ProcessExceptionDetails(ex);
            }

            return apiResponse;
        }


        [AllowAnonymous]
        [HttpPost]
        public ApiResponse LoadFootfallCountingData([FromBody] JToken requestBody)
        {
            ApiResponse apiResponse = new ApiResponse();
            try
            {
                #region header validation
                string accesstoken = Request.Headers["AccessToken"];
                string atoken = Request.Headers["AToken"];
                var decryptedAccessToken = Utility.DecryptHexAccessToken(accesstoken, atoken);
                if (decryptedAccessToken == null)
                {
                    apiResponse.Status = (int)System.Net.HttpStatusCode.Unauthorized;
                    apiResponse.Error = "Unauthorized.";
                    apiResponse.Message = "Invalid Access Token.";
                    return apiResponse;
                }
                #endregion

                #region body validation.
                // Same validation as LoadHeatmapDataV2; only the service method called below
                // differs.
                if (requestBody["query"].IsNullOrEmpty() || requestBody["query"]["filters"].IsNullOrEmpty())
                {
                    apiResponse.Status = (int)System.Net.HttpStatusCode.BadRequest;
                    apiResponse.Error = "BadRequest.";
                    apiResponse.Message = "Invalid Body.";
                    return apiResponse;
                }
                #endregion

                apiResponse = heatMapService.LoadFootfallCountingData(requestBody, atoken);
            }
            catch (Exception ex)
            {
                apiResponse.Status = (int)System.Net.HttpStatusCode.BadGateway;
                apiResponse.Error = "Bad Gateway";
                apiResponse.Message = Utility.ProcessExceptionDetails(ex);
            }

            return apiResponse;
        }
    }

}
