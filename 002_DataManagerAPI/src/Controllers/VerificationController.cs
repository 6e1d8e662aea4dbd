/*
 * Serves device verification endpoints under Verification/{action}. Most actions decrypt the
 * AToken header into an access token, build a VerificationService for the device serial and that
 * token, and return the service's ApiResponse unchanged. Errors are reported inside the
 * ApiResponse rather than through the HTTP status. Site discrepancy aggregation instead uses a
 * GlobalVerificationService made once per controller from the injected
 * RetailCamControlPanelContext. That action and the tuning end date update also accept the
 * InternalToken header in place of a token.
 */
using System;
using System.Collections.Generic;
using System.Net;
using DataManagerAPI.Databases.RetailCamControlPanel;
using DataManagerAPI.Helpers;
using DataManagerAPI.Service;
using FensaTix.DomainObject.ViewModel;
using FensaTix.TORTELIOEnum;
using FensaTix.Service;
using FensaTix.Utility;
using FensaTix.Utility.ViewModel;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json.Linq;
using ApiResponse = VelbeMex.ViewModel.ApiResponse;

namespace DataManagerAPI.Controllers
{
    [ApiController]
    [Route("[controller]/[action]")]
    [AllowAnonymous]
    public class VerificationController : ControllerBase
    {
        private readonly GlobalVerificationService globalVerificationService;
        public VerificationController(RetailCamControlPanelContext retailCamControlPanelContext)
        {
            globalVerificationService=new GlobalVerificationService(retailCamControlPanelContext);
        }
        /// <summary>
        /// deviceSerial has no source attribute, so as a simple type it is bound from the query
        /// string; workspace comes from the JSON body.
        /// </summary>
        [HttpPost]
        public ApiResponse UpdateWorkspaceStatus(string deviceSerial,[FromBody]UpdateWorkspaceStatusRequest workspace)
        {
            ApiResponse ar = new ApiResponse();
            try
            {
                // Status is set before the header check, so a request without AToken still reports
                // 200 with no data, while a request with it gets the service's response object
                // instead of this one.
                ar.Status = 200;

                var req = this.HttpContext.Request;
                if (req.Headers.ContainsKey("AToken"))
                {
                    // The decrypted AToken value goes to VerificationService together with the
                    // device serial.
                    var at = TORTELIOUtility.DecryptHexAccessToken(null, req.Headers["AToken"], "");

                    VerificationService verificationService = new VerificationService(deviceSerial, at);
                    ar=verificationService.UpdateWorkspaceStatus(workspace);
                }
            }
            catch (Exception ex)
            {
                // Any failure in decryption or in the service surfaces as Status 400 with the
                // exception message in Error, still inside an HTTP 200 reply.
                ar.Status = 400;
                ar.Error = ex.Message;
            }
            return ar;
        }
        [HttpPost]
        public ApiResponse UpdateTuningStatus(string deviceSerial, [FromBody]UpdateTuningStageRequest workspace)
        {
            ApiResponse ar = new ApiResponse();
            try
            {
                ar.Status = 200;

                var req = this.HttpContext.Request;
                if (req.Headers.ContainsKey("AToken"))
                {
                    var at = TORTELIOUtility.DecryptHexAccessToken(null, req.Headers["AToken"], "");

                    VerificationService verificationService = new VerificationService(deviceSerial, at);
                    ar = verificationService.UpdateTuningStage(workspace);
                }
            }
            catch (Exception ex)
            {
                ar.Status = 400;
                ar.Error = ex.Message;
            }
            return ar;
        }
        [HttpPost]
        public ApiResponse UpdateDeviceProfileDetails(string deviceSerial, [FromBody]List<int> deviceProfile)
        {
            ApiResponse ar = new ApiResponse();
            try
            {
                ar.Status = 200;

                var req = this.HttpContext.Request;
                if (req.Headers.ContainsKey("AToken"))
                {
                    var at = TORTELIOUtility.DecryptHexAccessToken(null, req.Headers["AToken"], "");

                    VerificationService verificationService = new VerificationService(deviceSerial, at);
                    ar = verificationService.UpdateDeviceProfileDetails(deviceProfile);
                }
            }
            catch (Exception ex)
            {
                ar.Status = 400;
                ar.Error = ex.Message;
            }
            return ar;
        }
        [HttpPost]
        public ApiResponse UpdateAssignee(string deviceSerial, int AssigneeId)
        {
            ApiResponse ar = new ApiResponse();
            try
            {
                ar.Status = 200;

                var req = this.HttpContext.Request;
                if (req.Headers.ContainsKey("AToken"))
                {
                    var at = TORTELIOUtility.DecryptHexAccessToken(null, req.Headers["AToken"], "");

                    VerificationService verificationService = new VerificationService(deviceSerial, at);
                    ar = verificationService.ChangeAssignee(AssigneeId);
                }
            }
            catch (Exception ex)
            {
                ar.Status = 400;
                ar.Error = ex.Message;
            }
            return ar;
        }

        /// <summary>
        /// auditStage is a raw int from the query string and is passed on with no range check in
        /// this action.
        /// </summary>
        [HttpPost]
        public ApiResponse UpdateAuditStage(string deviceSerial, int auditStage)
        {
            ApiResponse ar = new ApiResponse();
            try
            {
                ar.Status = 200;

                var req = this.HttpContext.Request;
                if (req.Headers.ContainsKey("AToken"))
                {
                    var at = TORTELIOUtility.DecryptHexAccessToken(null, req.Headers["AToken"], "");

                    VerificationService verificationService = new VerificationService(deviceSerial, at);
                    ar = verificationService.UpdateAuditStage(auditStage);
                }
            }
            catch (Exception ex)
            {
                ar.Status = 400;
                ar.Error = ex.Message;
            }
            return ar;
        }

        [HttpPost]
        [AllowAnonymous]
        public ApiResponse AggregateSiteDiscrepancySummaries([FromBody]JToken requestBody)
        {
            ApiResponse ar = new ApiResponse();
            try
            {
                var internalToken = Request.Headers["InternalToken"];
                var accessToken = Request.Headers["AccessToken"];
                var aToken = Request.Headers["AToken"];

                // The check below accepts a null token, so a caller with only the InternalToken
                // header can still pass.
                DataManagerAPI.ViewModels.AccessToken at = DataManagerAPI.Helpers.Utility.DecryptHexAccessToken(accessToken, aToken, "");
                //Validate access: Only internal system can access this api
                if ((at == null || at.Role != "superadmin") && !"INTERNAL_TOKEN_PLACEHOLDER".Equals(internalToken))
                {
                    // Access passes when the token decrypts to role superadmin or InternalToken
                    // equals the fixed internal value; a token with any other role and no matching
                    // InternalToken gets Status 401.
                    ar.Status = 401;
                    ar.Message = HttpStatusCode.Unauthorized.ToString();
                    ar.Error = "Invalid Access Token.";
                    return ar;
                }
                // Only the presence of a Date property is checked; a value that cannot be parsed
                // fails later in Convert.ToDateTime and returns Status 500.
                if (requestBody["Date"] == null)
                {
                    ar.Status = 400;
                    ar.Message = HttpStatusCode.BadRequest.ToString();
                    ar.Error = "Invalid Body.";
                    return ar;
                }


                // The token is written as compact JSON and its quotes are stripped, so a JSON
                // string becomes bare text; Convert.ToDateTime parses it with the current culture,
                // and SpecifyKind only labels the result UTC without shifting its clock value.
                var date = DateTime.SpecifyKind(Convert.ToDateTime(requestBody["Date"].ToString(Newtonsoft.Json.Formatting.None).Replace("\"", "")), DateTimeKind.Utc);
                // The same date is aggregated twice: true yields the regional summary and false
                // the global one, and both are returned together in Data.
                var RegionalSummary = globalVerificationService.AggregateSiteDiscrepancySummaries(date, true);
                var GlobalSummary = globalVerificationService.AggregateSiteDiscrepancySummaries(date, false);

                ar.Message = HttpStatusCode.OK.ToString();
                ar.Data = new
                {
                    RegionalDiscrepancySummary = RegionalSummary,
                    GlobalDiscrepancySummary = GlobalSummary,
                };
                
                return ar;
            }
            catch (Exception ex)
            {
                // Unlike the other actions, this reports Status 500 and puts the full exception
                // text, stack trace included, into Error.
                ar.Status = 500;
                ar.Message = HttpStatusCode.InternalServerError.ToString();
                ar.Error = ex.ToString();
            }
            return ar;
        }

        [HttpPost]
        public ApiResponse UpdateDeviceVerificationDetailTuningEndDateTime(string deviceSerial, DateTime TuningEndDateTime)
        {
            var response = new ApiResponse();
            try
            {
                var internalToken = Request.Headers["InternalToken"].ToString();
                // Here any token that decrypts to a non-null value is enough, with no role check;
                // otherwise InternalToken must match the fixed internal value.
                DataManagerAPI.ViewModels.AccessToken at = DataManagerAPI.Helpers.Utility.DecryptHexAccessToken(Request.Headers["AccessToken"], Request.Headers["AToken"], "");
                if (at == null && !"INTERNAL_TOKEN_PLACEHOLDER".Equals(internalToken))
                {
                    response.Status = 401;
                    response.Message = HttpStatusCode.Unauthorized.ToString();
                    return response;
                }
                var deviceConfigurationService = new DeviceConfigurationService();
                var tuningEndDateTimeResponse = deviceConfigurationService.UpdateDeviceVerificationDetailTuningEndDateTime(deviceSerial, TuningEndDateTime);
                // The service's success flag maps to 200 or 500 and its message is copied through;
                // TuningEndDateTime is bound from the query string.
                response.Status = tuningEndDateTimeResponse.IsSuccessful ? 200 : 500;
                response.Message = tuningEndDateTimeResponse.Message;
            }
            catch(Exception ex)
            {
                // Exceptions in this action put the message in Message rather than Error.
                response.Status = 400;
                response.Message = ex.Message;
            }
            return response;
        }

        [HttpGet]
        public List<VerificationAuditStage> GetNextAuditStageOptions(int currentAuditStage, string deviceSerial)
        {
            // Starts empty and is returned as is when AToken is missing or anything throws, so
            // callers cannot tell a failure from a stage with no next options.
            var availableOptions = new List<VerificationAuditStage>();
            try
            {
                var req = HttpContext.Request;
                if (req.Headers.ContainsKey("AToken"))
                {
                    var at = TORTELIOUtility.DecryptHexAccessToken(null, req.Headers["AToken"], "");

                    VerificationService verificationService = new VerificationService(deviceSerial, at);
                    // The int is cast straight to VerificationAuditStage; C# allows values outside
                    // the declared members, so nothing limits the value before the service call.
                    availableOptions = verificationService.GetNextAuditStageOptions((VerificationAuditStage)currentAuditStage);
                }
            }
            catch (Exception)
            {
            }
            return availableOptions;
        }
    }
}
