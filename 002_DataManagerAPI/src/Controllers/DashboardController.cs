/*
 * Provides four anonymous endpoints that feed dashboard views: time-series comparison, dataset
 * listing, dataset data and pivoted dataset data, all computed by DashboardService. Each action
 * runs a guard chain before calling the service. The chain decrypts the AccessToken and AToken
 * headers, requires a company ID in the token for three of the actions, and requires query.filters
 * in the body for the POSTs. A passing chain replaces the local response with the service's. A
 * failed guard produces 401 or 400 with fixed Error and Message text, and any exception becomes
 * 502 with details from Utility.ProcessExceptionDetails.
 */
using DataManagerAPI.Helpers;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System;
using System.Net;
using System.Security.Cryptography;
using DataManagerAPI.Service;
using DataManagerAPI.ViewModels;
using ApiResponse = VelbeMex.ViewModel.ApiResponse;

namespace DataManagerAPI.Controllers
{
    [ApiController]
    [Route("api/v1/[action]")]
    public class DashboardController : ControllerBase
    {
        /// <summary>
        /// One service instance is shared by every action of the controller instance and holds the
        /// context created in the constructor.
        /// </summary>
        private readonly DashboardService DashboardService;

        /// <summary>
        /// Parameterless, so nothing is injected and the database context below is built here
        /// instead of coming from the service container.
        /// </summary>
        public DashboardController()
        {
            DashboardService = new DashboardService(new Databases.RetailCamControlPanel.RetailCamControlPanelContext());
        }

        [AllowAnonymous]
        [HttpPost]
        public ApiResponse LoadTimeSeriesComparisonData([FromBody] JToken requestBody)
        {
            var apiResponse = new ApiResponse();
            try
            {
                var accessToken = (string)Request.Headers["AccessToken"];
                var hexAccessToken = (string)Request.Headers["AToken"];

                // Only a null result counts as an invalid token; this action goes straight on to
                // the body check without looking at the token's company ID.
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
                    // The service receives the hex header value and the whole body; the decrypted
                    // token object is used here only for the null check.
                    apiResponse = DashboardService.LoadTimeSeriesComparisonData(requestBody, hexAccessToken);
                }
            }
            catch (Exception ex)
            {
                // Every exception ends here as 502, whether it is raised by the header and body
                // checks above or inside the service.
                apiResponse.Status = (int)HttpStatusCode.BadGateway;
                apiResponse.Error = "Bad Gateway";
                apiResponse.Message = Utility.ProcessExceptionDetails(ex);
            }
            return apiResponse;

        }

        [AllowAnonymous]
        [HttpGet]
        public ApiResponse GetDataset()
        {
            var apiResponse = new ApiResponse();
            try
            {
                var accessToken = (string)Request.Headers["AccessToken"];
                var hexAccessToken = (string)Request.Headers["AToken"];

                var decryptedAccessToken = Utility.DecryptHexAccessToken(accessToken, hexAccessToken);
                if (decryptedAccessToken == null)
                {
                    apiResponse.Status = (int)HttpStatusCode.Unauthorized;
                    apiResponse.Error = "Unauthorized.";
                    apiResponse.Message = "Invalid Access Token.";
                }
                else if ((decryptedAccessToken.CompanyID as object).IsNullOrEmpty())
                {
                    apiResponse.Status = (int)HttpStatusCode.Unauthorized;
                    apiResponse.Error = "Unauthorized.";
                    apiResponse.Message = "Invalid Access Token.";
                }
                else
                {
                    // On success, the service's response replaces the local one, so its status,
                    // data and messages are returned as they are.
                    apiResponse = DashboardService.GetDataset(decryptedAccessToken.CompanyID);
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

        [AllowAnonymous]
        [HttpPost]
        public ApiResponse LoadDatasetData([FromBody] JToken requestBody)
        {
            var apiResponse = new ApiResponse();
            try
            {
                var accessToken = (string)Request.Headers["AccessToken"];
                var hexAccessToken = (string)Request.Headers["AToken"];

                var decryptedAccessToken = Utility.DecryptHexAccessToken(accessToken, hexAccessToken);
                if (decryptedAccessToken == null)
                {
                    apiResponse.Status = (int)HttpStatusCode.Unauthorized;
                    apiResponse.Error = "Unauthorized.";
                    apiResponse.Message = "Invalid Access Token.";
                }
                else if ((decryptedAccessToken.CompanyID as object).IsNullOrEmpty())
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
                    // The company ID is checked but not passed on; the service gets the hex header
                    // and the full body, as in the time-series action.
                    apiResponse = DashboardService.LoadDatasetData(requestBody, hexAccessToken);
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

        [AllowAnonymous]
        [HttpPost]
        public ApiResponse LoadPivotDatasetData([FromBody] JToken requestBody)
        {
            var apiResponse = new ApiResponse();
            try
            {
                var accessToken = (string)Request.Headers["AccessToken"];
                var hexAccessToken = (string)Request.Headers["AToken"];

                var decryptedAccessToken = Utility.DecryptHexAccessToken(accessToken, hexAccessToken);
                if (decryptedAccessToken == null)
                {
                    apiResponse.Status = (int)HttpStatusCode.Unauthorized;
                    apiResponse.Error = "Unauthorized.";
                    apiResponse.Message = "Invalid Access Token.";
                }
                else if ((decryptedAccessToken.CompanyID as object).IsNullOrEmpty())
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
                    // The pivoted result comes entirely from the service, and its response object
                    // is returned unchanged.
                    apiResponse = DashboardService.LoadPivotDatasetData(requestBody, hexAccessToken);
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
