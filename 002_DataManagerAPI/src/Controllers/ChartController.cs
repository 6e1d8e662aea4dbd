/*
 * Exposes one anonymous POST endpoint that checks two token headers and a query body, then hands
 * the request to ChartService to build chart data. A failed token decryption gives 401 and a body
 * without query and query.filters gives 400. Any exception becomes a 502 whose Message comes from
 * Utility.ProcessExceptionDetails, so the action always returns an ApiResponse rather than
 * throwing.
 */
using DataManagerAPI.Helpers;
using DataManagerAPI.Service;
using DataManagerAPI.ViewModels;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System;
using System.Net;
using System.Security.Cryptography;
using ApiResponse = VelbeMex.ViewModel.ApiResponse;

namespace DataManagerAPI.Controllers
{
    [ApiController]
    [Route("api/v1/[action]")]
    public class ChartController : ControllerBase
    {
        /// <summary>
        /// Built in the constructor around a RetailCamControlPanelContext that the constructor
        /// creates itself, not one taken from the service container.
        /// </summary>
        private readonly ChartService ChartService;

        public ChartController(IAirflowService airflowService)
        {
            ChartService = new ChartService(new Databases.RetailCamControlPanel.RetailCamControlPanelContext());
        }

        [AllowAnonymous]
        [HttpPost]
        public ApiResponse LoadChartData([FromBody] JToken requestBody)
        {
            var apiResponse = new ApiResponse();
            try
            {
                var accessToken = (string)Request.Headers["AccessToken"];
                var hexAccessToken = (string)Request.Headers["AToken"];


                // A null result is the only thing treated as an invalid token; a missing header
                // reaches this call as a null string.
                var decryptedAccessToken = Utility.DecryptHexAccessToken(accessToken, hexAccessToken);
                if (decryptedAccessToken == null)
                {
                    apiResponse.Status = (int)HttpStatusCode.Unauthorized;
                    apiResponse.Error = "Unauthorized.";
                    apiResponse.Message = "Invalid Access Token.";
                }
                else if ((requestBody["query"] as object).IsNullOrEmpty() || (requestBody["query"]["filters"] as object).IsNullOrEmpty())
                {
                    apiResponse.Status = (int)HttpStatusCode.BadRequest;
                    apiResponse.Error = "BadRequest.";
                    apiResponse.Message = "Invalid Body.";
                }

                else
                {
                    // The service's response replaces the local one entirely, and the service
                    // receives the raw AToken header value rather than the decrypted token object.
                    apiResponse = ChartService.LoadChartData(requestBody, hexAccessToken);
                }
            }
            catch (Exception ex)
            {
                apiResponse.Status = (int)HttpStatusCode.BadGateway;
                apiResponse.Error = "Bad Gateway";
                apiResponse.Message = Utility.ProcessExceptionDetails(ex);
            }
            return apiResponse;
        }
    }
}
