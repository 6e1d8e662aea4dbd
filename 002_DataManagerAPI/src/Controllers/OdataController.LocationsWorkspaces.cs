/*
 * Exposes HTTP endpoints that relay OData reads and writes for area app permissions, locations,
 * area grouping configurations, public holidays and ESL area-space links to a backend through
 * Utility, plus workspace booking endpoints that hand their work to workspaceService. Every action
 * first decrypts an access token from request headers: the OData reads use GetDecryptedAccessToken
 * with two headers, while the workspace actions decrypt only the AToken header. For callers whose
 * role is not superadmin, read results are trimmed after the backend answers, using company,
 * branch or area ids from _retailCamControlPanelContext. Location writes are refused up front when
 * the target does not belong to the caller's company. Read failures become 403 or 500 JSON results
 * through the two private helpers, location writes answer 401 or 400, and workspace actions return
 * an ApiResponse whose Status field carries the outcome.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using DataManagerAPI.Databases;
using DataManagerAPI.Databases.RetailCamControlPanel;
using DataManagerAPI.ViewModels;
using DataManagerAPI.Service;
using System.Net.Http;
using AutoMapper;
using RestSharp;
using System.Data;
using System.Transactions;
using DataManagerAPI.Helpers;
using ApiResponse = VelbeMex.ViewModel.ApiResponse;

namespace DataManagerAPI.Controllers
{
    public partial class OdataController : ControllerBase
    {
        /// <summary>
        /// Relays the OData query for area app permissions. For non-superadmins it keeps only rows
        /// whose AreaId is an area of one of the company's branches. Branches and areas are matched
        /// by company and branch alone, without the IsDeleted check that
        /// GetAreaGroupingConfigurations applies.
        /// </summary>
        [HttpGet]
        public JsonResult AreaAppPermissions()
        {
            JsonResult result;
            try
            {
                AccessToken decryptedAccessToken = GetDecryptedAccessToken();
                // IsNullOrEmpty is an extension on AccessToken. A token that fails it ends the
                // request with 403 before any backend call is made.
                if (decryptedAccessToken.IsNullOrEmpty())
                {
                    return NotAllowedResponse();
                }
                // The incoming Request is passed on together with the form name. The status of the
                // backend's answer decides between the filtered result and a 500.
                IRestResponse response = Utility.QueryOdata(Request, FormNames.AreaAppPermissions.ToString());
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    ODataResponse<AreaAppPermissions> odataResponse = JsonConvert.DeserializeObject<ODataResponse<AreaAppPermissions>>(response.Content);
                    // Two-step ownership lookup: company to branch ids, then branch ids to area
                    // ids. Example: company 7 owns branches 1 and 2, and areas 10 (branch 1) and
                    // 11 (branch 3) exist, so only area 10 is accessible.
                    List<long> accessibleBranchIdList = _retailCamControlPanelContext.Ffbranches.Where(w => w.CompanyId == decryptedAccessToken.CompanyID).Select(s => s.Id).ToList();
                    List<long> accessibleIdList = _retailCamControlPanelContext.Ffareas.Where(w => accessibleBranchIdList.Contains(w.BranchId)).Select(s => s.Id).ToList();
                    if (decryptedAccessToken.Role != Roles.superadmin.ToString())
                    {
                        // Filtering runs in memory on the rows the backend returned, so a
                        // non-superadmin may receive fewer rows than were requested.
                        List<AreaAppPermissions> areaAppPermissionsList = odataResponse.value.Where(w => accessibleIdList.Contains(w.AreaId)).ToList();
                        odataResponse.value = areaAppPermissionsList;
                    }
                    // The content is parsed a second time as a JObject to read the @odata.count
                    // property. That count is copied as the backend reported it, before the
                    // company filter ran.
                    JObject ob = JObject.Parse((string)response.Content);
                    if (ob["@odata.count"] != null)
                        odataResponse.count = Convert.ToInt64(ob["@odata.count"]);
                    result = odataResponse.ToJsonResult();
                }
                else
                {
                    // Any non-OK backend answer is serialized whole and sent back as the body of
                    // the 500.
                    string serialized = response.Serialize();
                    result = InternalServerErrorResponse(serialized);
                }
            }
            catch (Exception ex)
            {
                // Any exception, including a backend payload that fails to deserialize, is
                // reported as a 500 carrying its details.
                result = InternalServerErrorResponse(ex.GetExceptionDetails());
            }
            return result;
        }

        /// <summary>
        /// Forwards a new location to the backend after checking that a non-superadmin is posting
        /// for their own company. Unlike the OData reads, it answers 401 on a token that fails to
        /// decrypt and 400 on any backend or parsing failure.
        /// </summary>
        [HttpPost]
        public IActionResult PostLocations()
        {
            try
            {
                string accessToken = (string)Request.Headers[ParameterNames.AccessToken.ToString()];
                string aToken = (string)Request.Headers[ParameterNames.AToken.ToString()];
                AccessToken decryptedAccessToken = Utility.DecryptHexAccessToken(accessToken, aToken);
                if (decryptedAccessToken == null)
                    return Unauthorized();
                // Buffering lets the body be read here and then rewound, so the stream can be read
                // again from the start once the Request is handed to PostOdataEntity. leaveOpen
                // stops the reader from closing it.
                Request.EnableBuffering();
                JObject posted = JObject.Parse(new StreamReader(Request.Body, leaveOpen: true).ReadToEnd());
                Request.Body.Position = 0;
                // CompanyId is looked up case-insensitively and cast to long?. A non-superadmin
                // passes only when it equals the token's CompanyID: posting CompanyId 5 with a
                // token for company 7 returns 401.
                if (decryptedAccessToken.Role != Roles.superadmin.ToString() && (long?)posted.GetValue("CompanyId", StringComparison.OrdinalIgnoreCase) != decryptedAccessToken.CompanyID)
                    return Unauthorized();

                string formName = FormNames.Locations.ToString();
                IRestResponse response = Utility.PostOdataEntity(Request, formName);

                // Only 200 counts as success for a create. The backend body is then deserialized
                // as an OData response of Locations and returned with Ok.
                if (response.StatusCode != HttpStatusCode.OK)
                    return BadRequest();
                ODataResponse<Locations> odataResponse = JsonConvert.DeserializeObject<ODataResponse<Locations>>(response.Content);
                return Ok(odataResponse);
            }
            catch (Exception)
            {
                // Exceptions, such as a body that is not a JSON object, surface as 400 with no
                // detail.
                return BadRequest();
            }
        }

        /// <summary>
        /// Follows the same relay-and-filter flow as the other OData reads, but checks ownership
        /// directly against Locations.CompanyId instead of going through branches and areas.
        /// </summary>
        [HttpGet]
        public IActionResult GetLocations()
        {
            IActionResult result;
            try
            {
                AccessToken decryptedAccessToken = GetDecryptedAccessToken();
                if (decryptedAccessToken.IsNullOrEmpty())
                {
                    return NotAllowedResponse();
                }
                IRestResponse response = Utility.QueryOdata(Request, FormNames.Locations.ToString());
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    ODataResponse<Locations> odataResponse = JsonConvert.DeserializeObject<ODataResponse<Locations>>(response.Content);
                    List<long> availableLocationCodes = odataResponse.value.Select(s => s.Id).ToList();
                    List<long> accessibleIdList = _retailCamControlPanelContext.Locations.Where(w => w.CompanyId == decryptedAccessToken.CompanyID).Select(s => s.Id).ToList();
                    if (decryptedAccessToken.Role != Roles.superadmin.ToString())
                    {
                        List<Locations> locationsList = odataResponse.value.Where(w => accessibleIdList.Contains(w.Id)).ToList();
                        odataResponse.value = locationsList;
                    }
                    JObject ob = JObject.Parse((string)response.Content);
                    if (ob["@odata.count"] != null)
                        odataResponse.count = Convert.ToInt64(ob["@odata.count"]);
                    result = odataResponse.ToJsonResult();
                }
                else
                {
                    string serialized = response.Serialize();
                    result = InternalServerErrorResponse(serialized);
                }
            }
            catch (Exception ex)
            {
                result = InternalServerErrorResponse(ex.GetExceptionDetails());
            }
            return result;
        }

        /// <summary>
        /// Patches a location after the ownership check for non-superadmins. Success requires the
        /// backend to answer 204; anything else becomes 400.
        /// </summary>
        [HttpPatch]
        public IActionResult UpdateLocations([FromBody] object entity)
        {
            try
            {
                string accessToken = (string)Request.Headers[ParameterNames.AccessToken.ToString()];
                string aToken = (string)Request.Headers[ParameterNames.AToken.ToString()];
                AccessToken decryptedAccessToken = Utility.DecryptHexAccessToken(accessToken, aToken);
                if (decryptedAccessToken == null)
                    return Unauthorized();
                // The company's location ids are read from the database, converted to strings in
                // memory after ToList, and passed with the bound body to HasAccessibleEntityId,
                // which decides whether the entity is allowed.
                if (decryptedAccessToken.Role != Roles.superadmin.ToString() && !HasAccessibleEntityId(_retailCamControlPanelContext.Locations.Where(w => w.CompanyId == decryptedAccessToken.CompanyID).Select(s => s.Id).ToList().Select(s => s.ToString()), entity))
                    return Unauthorized();
                // The bound entity object is passed to PatchOdataEntity as it is.
                IRestResponse response = Utility.PatchOdataEntity(Request, FormNames.Locations.ToString(), entity);
                if (response.StatusCode != HttpStatusCode.NoContent)
                    return BadRequest();
                return NoContent();
            }
            catch (Exception)
            {
                return BadRequest();
            }
        }

        /// <summary>
        /// Applies the same token and ownership checks as UpdateLocations, but serializes the body
        /// to a string before sending it as the delete payload. Only a 204 from the backend counts
        /// as success.
        /// </summary>
        [HttpDelete]
        public IActionResult DeleteLocations([FromBody] object entity)
        {
            try
            {
                string accessToken = (string)Request.Headers[ParameterNames.AccessToken.ToString()];
                string aToken = (string)Request.Headers[ParameterNames.AToken.ToString()];
                AccessToken decryptedAccessToken = Utility.DecryptHexAccessToken(accessToken, aToken);
                if (decryptedAccessToken == null)
                    return Unauthorized();
                if (decryptedAccessToken.Role != Roles.superadmin.ToString() && !HasAccessibleEntityId(_retailCamControlPanelContext.Locations.Where(w => w.CompanyId == decryptedAccessToken.CompanyID).Select(s => s.Id).ToList().Select(s => s.ToString()), entity))
                    return Unauthorized();

                IRestResponse response = Utility.DeleteOdataEntity(Request, FormNames.Locations.ToString(), entity.Serialize());
                if (response.StatusCode != HttpStatusCode.NoContent)
                    return BadRequest();
                return NoContent();
            }
            catch (Exception)
            {
                return BadRequest();
            }
        }

        /// <summary>
        /// For non-superadmins, keeps configurations whose ParentAreaId is a non-deleted area under
        /// a non-deleted branch of the company. Example: if branch 3 is deleted, its areas drop out
        /// even when the areas themselves are not deleted. These lookups run only inside the role
        /// check.
        /// </summary>
        [HttpGet]
        public IActionResult GetAreaGroupingConfigurations()
        {
            IActionResult result;
            try
            {
                AccessToken decryptedAccessToken = GetDecryptedAccessToken();
                if (decryptedAccessToken.IsNullOrEmpty())
                {
                    return NotAllowedResponse();
                }
                IRestResponse response = Utility.QueryOdata(Request, FormNames.AreaGroupingConfigurations.ToString());
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    ODataResponse<AreaGroupingConfigurations> odataResponse = JsonConvert.DeserializeObject<ODataResponse<AreaGroupingConfigurations>>(response.Content);
                    if (decryptedAccessToken.Role != Roles.superadmin.ToString())
                    {
                        List<long> accessibleBranchIds = _retailCamControlPanelContext.Ffbranches.Where(w => w.IsDeleted == false && w.CompanyId == decryptedAccessToken.CompanyID).Select(s => s.Id).ToList();
                        List<long> accessibleAreaIds = _retailCamControlPanelContext.Ffareas.Where(w => w.IsDeleted == false && accessibleBranchIds.Contains(w.BranchId)).Select(s => s.Id).ToList();
                        odataResponse.value = odataResponse.value.Where(w => accessibleAreaIds.Contains(w.ParentAreaId)).ToList();
                    }
                    JObject ob = JObject.Parse((string)response.Content);
                    if (ob["@odata.count"] != null)
                        odataResponse.count = Convert.ToInt64(ob["@odata.count"]);
                    result = odataResponse.ToJsonResult();
                }
                else
                {
                    string serialized = response.Serialize();
                    result = InternalServerErrorResponse(serialized);
                }
            }
            catch (Exception ex)
            {
                result = InternalServerErrorResponse(ex.GetExceptionDetails());
            }
            return result;
        }

        /// <summary>
        /// Filters on the nested PublicHoliday.CompanyId, so each returned link must carry its
        /// PublicHoliday. A link without one throws inside the filter, and the catch turns the
        /// request into a 500.
        /// </summary>
        [HttpGet]
        public JsonResult PublicHolidayLinks()
        {
            JsonResult result;
            try
            {
                AccessToken decryptedAccessToken = GetDecryptedAccessToken();
                if (decryptedAccessToken.IsNullOrEmpty())
                {
                    return NotAllowedResponse();
                }
                IRestResponse response = Utility.QueryOdata(Request, FormNames.PublicHolidayLinks.ToString());
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    ODataResponse<PublicHolidayLinks> odataResponse = JsonConvert.DeserializeObject<ODataResponse<PublicHolidayLinks>>(response.Content);
                    if (decryptedAccessToken.Role != Roles.superadmin.ToString())
                    {
                        List<PublicHolidayLinks> publicHolidayLinksList = odataResponse.value.Where(w => w.PublicHoliday.CompanyId == decryptedAccessToken.CompanyID).ToList();
                        odataResponse.value = publicHolidayLinksList;
                    }
                    JObject ob = JObject.Parse((string)response.Content);
                    if (ob["@odata.count"] != null)
                        odataResponse.count = Convert.ToInt64(ob["@odata.count"]);
                    result = odataResponse.ToJsonResult();
                }
                else
                {
                    string serialized = response.Serialize();
                    result = InternalServerErrorResponse(serialized);
                }
            }
            catch (Exception ex)
            {
                result = InternalServerErrorResponse(ex.GetExceptionDetails());
            }
            return result;
        }

        /// <summary>
        /// Ownership here is each row's own CompanyId, so no database lookup is needed.
        /// </summary>
        [HttpGet]
        public JsonResult PublicHolidayConfigurations()
        {
            JsonResult result;
            try
            {
                AccessToken decryptedAccessToken = GetDecryptedAccessToken();
                if (decryptedAccessToken.IsNullOrEmpty())
                {
                    return NotAllowedResponse();
                }
                IRestResponse response = Utility.QueryOdata(Request, FormNames.PublicHolidayConfigurations.ToString());
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    ODataResponse<PublicHolidayConfigurations> odataResponse = JsonConvert.DeserializeObject<ODataResponse<PublicHolidayConfigurations>>(response.Content);
                    if (decryptedAccessToken.Role != Roles.superadmin.ToString())
                    {
                        List<PublicHolidayConfigurations> publicHolidayConfigurationsList = odataResponse.value.Where(w => w.CompanyId == decryptedAccessToken.CompanyID).ToList();
                        odataResponse.value = publicHolidayConfigurationsList;
                    }
                    JObject ob = JObject.Parse((string)response.Content);
                    if (ob["@odata.count"] != null)
                        odataResponse.count = Convert.ToInt64(ob["@odata.count"]);
                    result = odataResponse.ToJsonResult();
                }
                else
                {
                    string serialized = response.Serialize();
                    result = InternalServerErrorResponse(serialized);
                }
            }
            catch (Exception ex)
            {
                result = InternalServerErrorResponse(ex.GetExceptionDetails());
            }
            return result;
        }

        /// <summary>
        /// Uses the same branch-then-area lookup as AreaAppPermissions and matches each link's
        /// AreaId against the accessible areas.
        /// </summary>
        [HttpGet]
        public JsonResult EslAreaSpaceLinks()
        {
            JsonResult result;
            try
            {
                AccessToken decryptedAccessToken = GetDecryptedAccessToken();
                if (decryptedAccessToken.IsNullOrEmpty())
                {
                    return NotAllowedResponse();
                }
                IRestResponse response = Utility.QueryOdata(Request, FormNames.EslAreaSpaceLinks.ToString());
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    ODataResponse<EslAreaSpaceLinks> odataResponse = JsonConvert.DeserializeObject<ODataResponse<EslAreaSpaceLinks>>(response.Content);

                    List<long> accessibleBranchIdList = _retailCamControlPanelContext.Ffbranches.Where(w => w.CompanyId == decryptedAccessToken.CompanyID).Select(s => s.Id).ToList();
                    List<long> accessibleIdList = _retailCamControlPanelContext.Ffareas.Where(w => accessibleBranchIdList.Contains(w.BranchId)).Select(s => s.Id).ToList();
                    if (decryptedAccessToken.Role != Roles.superadmin.ToString())
                    {
                        List<EslAreaSpaceLinks> eslAreaSpaceLinksList = odataResponse.value.Where(w => accessibleIdList.Contains(w.AreaId)).ToList();
                        odataResponse.value = eslAreaSpaceLinksList;
                    }
                    JObject ob = JObject.Parse((string)response.Content);
                    if (ob["@odata.count"] != null)
                        odataResponse.count = Convert.ToInt64(ob["@odata.count"]);
                    result = odataResponse.ToJsonResult();
                }
                else
                {
                    string serialized = response.Serialize();
                    result = InternalServerErrorResponse(serialized);
                }
            }
            catch (Exception ex)
            {
                result = InternalServerErrorResponse(ex.GetExceptionDetails());
            }
            return result;
        }

        /// <summary>
        /// Sets the 403 on the live Response instead of on the returned JsonResult. The code relies
        /// on the result not supplying a status of its own.
        /// </summary>
        private JsonResult NotAllowedResponse()
        {
            Response.StatusCode = 403;
            return ("Not Allowed.").ToJsonResult();
        }

        /// <summary>
        /// Follows the same pattern with status 500. The message is whatever text the caller built,
        /// such as a serialized backend response or exception details.
        /// </summary>
        private JsonResult InternalServerErrorResponse(string errorMessage)
        {
            Response.StatusCode = 500;
            return errorMessage.ToJsonResult();
        }

        /// <summary>
        /// Reads both token headers and returns the decrypted token, which may be null. Callers do
        /// the null or empty check themselves.
        /// </summary>
        private AccessToken GetDecryptedAccessToken()
        {
            string accessToken = (string)Request.Headers[ParameterNames.AccessToken.ToString()];
            string aToken = (string)Request.Headers[ParameterNames.AToken.ToString()];
            AccessToken decryptedAccessToken = Utility.DecryptHexAccessToken(accessToken, aToken);
            return decryptedAccessToken;
        }

        /// <summary>
        /// The workspace actions pass null for the access token and decrypt from AToken alone. They
        /// report the outcome in ApiResponse.Status and never set the HTTP status code here. Status
        /// starts at 204 and every path below overwrites it.
        /// </summary>
        [HttpPost]
        public ApiResponse CreateWorkspace(RoomBookingObj roomBookingObj)
        {
            ApiResponse response = new ApiResponse();
            response.Status = (int)HttpStatusCode.NoContent;

            try
            {
                string aToken = (string)Request.Headers[ParameterNames.AToken.ToString()];
                AccessToken decryptedAccessToken = Utility.DecryptHexAccessToken(null, aToken);
                if (decryptedAccessToken == null)
                {
                    response.Status = (int)HttpStatusCode.Unauthorized;
                    return response;
                }

                // The booking result becomes Data with Status 200. Any exception thrown by the
                // service is caught below and reported as 500.
                BookingReturn result = workspaceService.CreateWorkspace(decryptedAccessToken, roomBookingObj);


                response.Status = (int)HttpStatusCode.OK;

                response.Data = result;


            }
            catch (Exception ex)
            {
                // The exception is rendered to text by ConvertModelToString and placed in Error.
                response.Status = (int)(int)HttpStatusCode.InternalServerError;
                response.Error = Utility.ConvertModelToString(ex, false);
            }

            return response;
        }

        /// <summary>
        /// After the token check passes, this sets Status to 200 and returns with Data left unset.
        /// </summary>
        [HttpGet]
        public ApiResponse GetWorkspace()
        {
            ApiResponse response = new ApiResponse();
            response.Status = (int)HttpStatusCode.NoContent;
            try
            {
                string aToken = (string)Request.Headers[ParameterNames.AToken.ToString()];
                AccessToken decryptedAccessToken = Utility.DecryptHexAccessToken(null, aToken);
                if (decryptedAccessToken == null)
                {
                    response.Status = (int)HttpStatusCode.Unauthorized;
                    return response;
                }

                response.Status = (int)HttpStatusCode.OK;


            }
            catch (Exception ex)
            {
                response.Status = (int)(int)HttpStatusCode.InternalServerError;
                response.Error = Utility.ConvertModelToString(ex, false);
            }

            return response;
        }

        /// <summary>
        /// The ApiResponse from the service replaces the local one entirely, so Status, Data and
        /// messages are whatever the service set.
        /// </summary>
        [HttpPatch]
        public ApiResponse UpdateWorkspace(BookingScheduleObj Payload)
        {
            ApiResponse response = new ApiResponse();
            response.Status = (int)HttpStatusCode.NoContent;
            try
            {
                string aToken = (string)Request.Headers[ParameterNames.AToken.ToString()];
                AccessToken decryptedAccessToken = Utility.DecryptHexAccessToken(null, aToken);
                if (decryptedAccessToken == null)
                {
                    response.Status = (int)HttpStatusCode.Unauthorized;
                    return response;
                }
                response = workspaceService.UpdateWorkspace(decryptedAccessToken, Payload);
            }
            catch (Exception ex)
            {
                response.Status = (int)(int)HttpStatusCode.InternalServerError;
                response.Error = Utility.ConvertModelToString(ex, false);
            }

            return response;
        }

        /// <summary>
        /// Booking filters are bound from the query string into BookingScheduleVM. The service
        /// result becomes Data with Status 200.
        /// </summary>
        [HttpGet]
        public ApiResponse GetRoomBookingDetails([FromQuery] BookingScheduleVM bookingScheduleObj)
        {
            ApiResponse response = new ApiResponse();
            response.Status = (int)HttpStatusCode.NoContent;
            // Starts as an empty object and is replaced by the service result before it is used.
            ReturnRoomBookingObj mappedResult = new ReturnRoomBookingObj();
            try
            {
                string aToken = (string)Request.Headers[ParameterNames.AToken.ToString()];
                AccessToken decryptedAccessToken = Utility.DecryptHexAccessToken(null, aToken);
                if (decryptedAccessToken == null)
                {
                    response.Status = (int)HttpStatusCode.Unauthorized;
                    return response;
                }
                mappedResult = workspaceService.GetRoomBookingDetails(decryptedAccessToken, bookingScheduleObj);
                response.Status = (int)HttpStatusCode.OK;
                response.Data = mappedResult;

            }
            catch (Exception ex)
            {
                response.Status = (int)(int)HttpStatusCode.InternalServerError;
                response.Error = Utility.ConvertModelToString(ex, false);
            }

            return response;
        }

        /// <summary>
        /// The service's ResponseVM sets Status to 200 or 400 according to IsSuccessful, and its
        /// Message is copied. No Data is attached.
        /// </summary>
        [HttpPost]
        public ApiResponse CreateWorkspaceGuest(WorkspaceGuests workspaceGuest)
        {
            ApiResponse response = new ApiResponse();
            response.Status = (int)HttpStatusCode.NoContent;

            try
            {
                string aToken = (string)Request.Headers[ParameterNames.AToken.ToString()];
                AccessToken decryptedAccessToken = Utility.DecryptHexAccessToken(null, aToken);
                if (decryptedAccessToken == null)
                {
                    response.Status = (int)HttpStatusCode.Unauthorized;
                    return response;
                }

                ResponseVM result = workspaceService.CreateWorkspaceGuest(decryptedAccessToken, workspaceGuest);


                response.Status = result.IsSuccessful ? (int)HttpStatusCode.OK : (int)HttpStatusCode.BadRequest;

                response.Message = result.Message;
            }
            catch (Exception ex)
            {
                response.Status = (int)(int)HttpStatusCode.InternalServerError;
                response.Error = Utility.ConvertModelToString(ex, false);
            }

            return response;
        }
    }
}
