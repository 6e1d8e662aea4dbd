/*
 * Three anonymous POST actions accept a raw JSON body and forward it, together with the AToken
 * header, to a prediction service. Each first checks that the AccessToken and AToken headers yield
 * an access token, and a null token gives 401. Loading raw visitor counts also requires a query
 * object with a filters entry and answers 400 otherwise. The two save actions forward the body
 * without checking it. Any exception, including one from the service, gives 502 with processed
 * exception details.
 */
using System;
using System.Security.Cryptography;
using DataManagerAPI.Helpers;
using DataManagerAPI.Service;
using DataManagerAPI.ViewModels;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ApiResponse = VelbeMex.ViewModel.ApiResponse;

namespace DataManagerAPI.Controllers {
    [ApiController]
    [Route ("api/v1/[action]")]
    public class TillPredictionController : ControllerBase {
        /// <summary>
        /// Created once in the constructor and shared by all three actions of this controller
        /// instance.
        /// </summary>
        private readonly TillPredictionService tillPredictionService;

        public TillPredictionController () {
            this.tillPredictionService = new TillPredictionService ();
        }

        [AllowAnonymous]
        [HttpPost]
        public ApiResponse LoadRawVisitorCountData ([FromBody] JToken requestBody) {
            ApiResponse response = new ApiResponse ();
            try {
                string headerAccessToken = Request.Headers["AccessToken"];
                string headerAToken = Request.Headers["AToken"];
                // A null token is treated as unauthorized, and the body is not examined in that
                // case.
                AccessToken thisToken = Utility.DecryptHexAccessToken (headerAccessToken, headerAToken, "");
                if (thisToken == null) {
                    response.Status = 401;
                    response.Error = "Unauthorized.";
                    response.Message = "Invalid Access Token.";
                } else if (requestBody["query"].IsNullOrEmpty () ||
                    requestBody["query"]["filters"].IsNullOrEmpty ()) {
                    // Reached when query is missing or empty, or when query.filters is. For
                    // example, {"query":{}} passes the first test but fails the second. The or is
                    // short-circuit, so filters is read only when query is present.
                    response.Status = 400;
                    response.Error = "BadRequest.";
                    response.Message = "Invalid Body.";
                } else {
                    // The service's response replaces the local one entirely, so its status and
                    // message reach the caller as they are.
                    response = this.tillPredictionService.LoadRawVisitorCountData (requestBody, headerAToken);
                }
            } catch (Exception e) {
                // The service call sits inside the try, so its exceptions also end here as 502
                // rather than propagating.
                response.Status = 502;
                response.Error = "Bad Gateway";
                response.Message = e.ProcessExceptionDetails ();
            }
            return response;
        }
        [AllowAnonymous]
        [HttpPost]
        public ApiResponse SavePredictiveAnalyzationData ([FromBody] JToken requestBody) {
            ApiResponse response = new ApiResponse ();
            try {
                string headerAccessToken = Request.Headers["AccessToken"];
                string headerAToken = Request.Headers["AToken"];
                AccessToken thisToken = Utility.DecryptHexAccessToken (headerAccessToken, headerAToken, "");
                if (thisToken == null) {
                    response.Status = 401;
                    response.Error = "Unauthorized.";
                    response.Message = "Invalid Access Token.";
                } else {
                    // Unlike the load action, the body goes to the service without any check of
                    // its shape.
                    response = this.tillPredictionService.SavePredictiveAnalyzationData (requestBody, headerAToken);
                }
            } catch (Exception e) {
                response.Status = 502;
                response.Error = "Bad Gateway";
                response.Message = e.ProcessExceptionDetails ();
            }
            return response;
        }
        [AllowAnonymous]
        [HttpPost]
        public ApiResponse SaveQueuePredictionData ([FromBody] JToken requestBody) {
            ApiResponse response = new ApiResponse ();
            try {
                string headerAccessToken = Request.Headers["AccessToken"];
                string headerAToken = Request.Headers["AToken"];
                AccessToken thisToken = Utility.DecryptHexAccessToken (headerAccessToken, headerAToken, "");
                if (thisToken == null) {
                    response.Status = 401;
                    response.Error = "Unauthorized.";
                    response.Message = "Invalid Access Token.";
                } else {
                    // Follows the same flow as the predictive save: the token is checked, then the
                    // body and AToken go straight to the service.
                    response = this.tillPredictionService.SaveQueuePredictionData (requestBody, headerAToken);
                }
            } catch (Exception e) {
                response.Status = 502;
                response.Error = "Bad Gateway";
                response.Message = e.ProcessExceptionDetails ();
            }
            return response;
        }
    }
}
