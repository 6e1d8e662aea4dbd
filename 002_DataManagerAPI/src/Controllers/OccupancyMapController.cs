/*
 * Exposes one POST endpoint that loads occupancy map data. It decodes the AccessToken and AToken
 * headers and answers 401 when the result is null. It requires a body with query.filters and
 * answers 400 without it, then hands the whole body and the raw AToken to OccupancyMapService and
 * returns that ApiResponse unchanged. Any exception becomes a 502 with the processed exception
 * details.
 */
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
    public class OccupancyMapController : ControllerBase
    {
        private readonly OccupancyMapService OccupancyMapService;

        public OccupancyMapController(IAirflowService airflowService)
        {
            // The service gets a new database context created here, not one supplied by the
            // container.
            OccupancyMapService = new OccupancyMapService(new Databases.RetailCamControlPanel.RetailCamControlPanelContext());
        }

        [AllowAnonymous]
        [HttpPost]
        public ApiResponse LoadOccupancyMapData([FromBody] JToken requestBody)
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
                    // The service's response replaces the local one entirely, including its
                    // Status.
                    response = OccupancyMapService.LoadOccupancyMapData(requestBody, AToken);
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
