/*
 * Exposes four POST endpoints over OccupancySessionService: load raw session data, save session
 * data, load session data, and save session summary data. Each one first decodes the AccessToken
 * and AToken headers and answers 401 when the result is null. The two load actions also require
 * body.query.filters and answer 400 without it, while the two save actions pass any body on. Valid
 * requests forward the whole JSON body and the raw AToken string to the service and return its
 * ApiResponse unchanged. Any exception becomes a 502 with the processed exception details.
 */
using DataManagerAPI.Databases.RetailCamControlPanel;
using DataManagerAPI.EnumItem;
using DataManagerAPI.Helpers;
using DataManagerAPI.Service;
using DataManagerAPI.ViewModels;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json.Linq;
using System;
using System.Security.Cryptography;
using ApiResponse = VelbeMex.ViewModel.ApiResponse;

namespace DataManagerAPI.Controllers
{
    [ApiController]
    [Route("api/v1/[action]")]
    public class OccupancySessionController : ControllerBase
    {
        private readonly OccupancySessionService occupancySessionService;

        public OccupancySessionController()
        {
            // A single service instance per controller, built with its parameterless constructor.
            occupancySessionService = new OccupancySessionService();
        }
        /// <summary>
        /// Loads raw session data; the body must carry a query object holding a non-empty filters
        /// entry.
        /// </summary>
        [AllowAnonymous]
        [HttpPost]
        public ApiResponse LoadRawOccupancySessionData([FromBody] JToken requestBody)
        {
            ApiResponse response = new ApiResponse();
            try
            {
                string AccessToken = (string)this.Request.Headers["AccessToken"];
                string AToken = (string)this.Request.Headers["AToken"];
                // Both headers go to the decoder together; a null result stops the request before
                // the body is looked at.
                AccessToken accessTokenVM = Helpers.Utility.DecryptHexAccessToken(AccessToken, AToken);

                if (accessTokenVM is null)
                {
                    response.Status = 401;
                    response.Error = "Unauthorized.";
                    response.Message = "Invalid Access Token.";
                }
                else if (requestBody["query"].IsNullOrEmpty()
                    || requestBody["query"]["filters"].IsNullOrEmpty())
                {
                    // A body without query, or with query but no filters, fails here before the
                    // service is called.
                    response.Status = 400;
                    response.Error = "BadRequest.";
                    response.Message = "Invalid Body.";
                }
                else
                {
                    // AToken is passed on as the raw header string, not as the decoded token.
                    response = occupancySessionService.LoadRawOccupancySessionData(requestBody, AToken);
                }
            }
            catch (Exception ex)
            {
                response.Status = 502;
                response.Error = "Bad Gateway";
                response.Message = Helpers.Utility.ProcessExceptionDetails(ex);
            }
            return response;
        }

        /// <summary>
        /// Saves session data; unlike the load actions, the body is passed on without any shape
        /// check.
        /// </summary>
        [AllowAnonymous]
        [HttpPost]
        public ApiResponse SaveOccupancySessionData([FromBody] JToken requestBody)
        {
            ApiResponse response = new ApiResponse();
            try
            {
                string AccessToken = (string)this.Request.Headers["AccessToken"];
                string AToken = (string)this.Request.Headers["AToken"];
                AccessToken accessTokenVM = Helpers.Utility.DecryptHexAccessToken(AccessToken, AToken);

                if (accessTokenVM is null)
                {
                    response.Status = 401;
                    response.Error = "Unauthorized.";
                    response.Message = "Invalid Access Token.";
                }
                else
                {
                    // The service's response, including its Status, becomes this action's result.
                    response = occupancySessionService.SaveOccupancySessionData(requestBody, AToken);
                }
            }
            catch (Exception ex)
            {
                response.Status = 502;
                response.Error = "Bad Gateway";
                response.Message = Helpers.Utility.ProcessExceptionDetails(ex);
            }
            return response;
        }

        /// <summary>
        /// Uses the same header and query.filters checks as LoadRawOccupancySessionData; only the
        /// service method differs.
        /// </summary>
        [AllowAnonymous]
        [HttpPost]
        public ApiResponse LoadOccupancySessionData([FromBody] JToken requestBody)
        {
            ApiResponse response = new ApiResponse();
            try
            {
                string AccessToken = (string)this.Request.Headers["AccessToken"];
                string AToken = (string)this.Request.Headers["AToken"];
                AccessToken accessTokenVM = Helpers.Utility.DecryptHexAccessToken(AccessToken, AToken);

                if (accessTokenVM is null)
                {
                    response.Status = 401;
                    response.Error = "Unauthorized.";
                    response.Message = "Invalid Access Token.";
                }
                else if (requestBody["query"].IsNullOrEmpty()
                    || requestBody["query"]["filters"].IsNullOrEmpty())
                {
                    response.Status = 400;
                    response.Error = "BadRequest.";
                    response.Message = "Invalid Body.";
                }
                else
                {
                    response = occupancySessionService.LoadOccupancySessionData(requestBody, AToken);
                }
            }
            catch (Exception ex)
            {
                response.Status = 502;
                response.Error = "Bad Gateway";
                response.Message = Helpers.Utility.ProcessExceptionDetails(ex);
            }
            return response;
        }

        /// <summary>
        /// Saves session summary data with the same checks as SaveOccupancySessionData: a token
        /// check, and no body check.
        /// </summary>
        [AllowAnonymous]
        [HttpPost]
        public ApiResponse SaveOccupancySessionSummaryData([FromBody] JToken requestBody)
        {
            ApiResponse response = new ApiResponse();
            try
            {
                string AccessToken = (string)this.Request.Headers["AccessToken"];
                string AToken = (string)this.Request.Headers["AToken"];
                AccessToken accessTokenVM = Helpers.Utility.DecryptHexAccessToken(AccessToken, AToken);

                if (accessTokenVM is null)
                {
                    response.Status = 401;
                    response.Error = "Unauthorized.";
                    response.Message = "Invalid Access Token.";
                }
                else
                {
                    // As with the other save action, whatever JSON arrived is forwarded whole with
                    // the raw AToken.
                    response = occupancySessionService.SaveOccupancySessionSummaryData(requestBody, AToken);
                }
            }
            catch (Exception ex)
            {
                response.Status = 502;
                response.Error = "Bad Gateway";
                response.Message = Helpers.Utility.ProcessExceptionDetails(ex);
            }
            return response;
        }
    }
}
