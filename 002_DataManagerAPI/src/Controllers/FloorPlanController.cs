/*
 * Exposes one POST action that checks the AccessToken and AToken headers and requires a body with
 * query.filters. It then hands the request to a FloorPlanService built on a new
 * RetailCamControlPanelContext.
 */
using DataManagerAPI.Helpers;
using DataManagerAPI.Service;
using DataManagerAPI.ViewModels;
using Database;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Renci.SshNet;
using System;
using ApiResponse = VelbeMex.ViewModel.ApiResponse;

namespace DataManagerAPI.Controllers
{
    [ApiController]
    [Route("api/v1/[action]")]
    public class FloorPlanController : ControllerBase
    {
        private readonly FloorPlanService FloorPlanService;

        public FloorPlanController(IAirflowService airflowService)
        {
            // Each controller instance gets its own context through this service.
            FloorPlanService = new FloorPlanService(new Databases.RetailCamControlPanel.RetailCamControlPanelContext());
        }

        [AllowAnonymous]
        [HttpPost]
        public ApiResponse LoadFloorPlanData([FromBody] JToken requestBody)
        {
            ApiResponse apiResponse = new ApiResponse();

            try
            {
                string aT = (string)this.Request.Headers["AccessToken"];
                string aTT = (string)this.Request.Headers["AToken"];

                AccessToken accesstoken = Utility.DecryptHexAccessToken(aT, aTT, "");

                if (accesstoken == null)
                {
                    apiResponse.Status = 401;
                    apiResponse.Error = "Unauthorized.";
                    apiResponse.Message = "Invalid Access Token.";
                }
                else if (requestBody["query"].IsNullOrEmpty() || (requestBody["query"]["filters"].IsNullOrEmpty()))
                {
                    apiResponse.Status = 400;
                    apiResponse.Error = "BadRequest.";
                    apiResponse.Message = "Invalid Body.";
                }
                else
                {
                    // The service's response replaces the local one entirely. The service gets the
                    // raw AToken header, not the decrypted token.
                    apiResponse = FloorPlanService.LoadFloorPlanData(requestBody, aTT);
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one thrown inside the service, is reported as 502 with
                // processed details.
                apiResponse.Status = 502;
                apiResponse.Error = "Bad Gateway";
                apiResponse.Message = Utility.ProcessExceptionDetails(ex);
            }
            return apiResponse;
        }
      
    }
}
