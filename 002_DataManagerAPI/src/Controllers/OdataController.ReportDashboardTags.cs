/*
 * Exposes several read views and the report dashboard tag and tag type entities as HTTP actions on
 * the partial OdataController, relaying each call to an OData service through Utility. Every read
 * action authenticates, queries the service, deserializes the body into ODataResponse<T>, and for
 * any role other than "superadmin" keeps only the rows whose key appears in a list of IDs built
 * from _retailCamControlPanelContext for the caller's CompanyID. The post, patch and delete
 * actions decrypt the AccessToken and AToken headers themselves. Patch and delete also require a
 * non-superadmin body to carry an Id owned by the caller's company, checked through
 * HasAccessibleEntityId, before the change is forwarded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataManagerAPI.Databases.RetailCamControlPanel;
using Microsoft.AspNetCore.Mvc;
using DataManagerAPI.Helpers;
using DataManagerAPI.ViewModels;
using Newtonsoft.Json;
using System.Net;
using Newtonsoft.Json.Linq;
using Microsoft.AspNetCore.Authorization;

namespace DataManagerAPI.Controllers
{
    public partial class OdataController : ControllerBase
    {
        #region AreaGroupTypeView
        /// <summary>
        /// Reads AreaGroupTypeView through OData and, for non-superadmin callers, keeps only rows
        /// tied to the caller's company.
        /// </summary>
        [HttpGet]
        public JsonResult AreaGroupTypeView()
        {
            // Initial value only; the success branch, the error branch and the catch each reassign
            // it, and a missing token returns before it is used.
            var result = new JsonResult(string.Empty);
            try
            {
                // Authentication comes first, so an empty or missing token ends the request before
                // the OData service is called.
                var accessToken = GetDecryptedAccessToken();

                if (accessToken.IsNullOrEmpty())
                    return NotAllowedResponse();

                // The incoming Request is handed over whole, so the OData query options the client
                // sent reach the upstream entity set "AreaGroupTypeView".
                var response = Utility.QueryOdata(Request, "AreaGroupTypeView");

                if (response.StatusCode == HttpStatusCode.OK)
                {
                    // The upstream body is read as an OData envelope whose value list holds the
                    // rows that may be filtered below.
                    var responseContent = JsonConvert.DeserializeObject<ODataResponse<AreaGroupTypeView>>(response.Content);

                    // Get the list of ids so we don't query each one for efficiency
                    var userList = responseContent.value.Select(s => s.CompanyId).ToList();
                    // The local view is filtered to the token's CompanyID and projected back to
                    // CompanyId, so the list holds that one ID once per matching row, or is empty
                    // when the company has no rows; e.g. CompanyID 7 with three rows gives [7, 7,
                    // 7].
                    var accessibleIdList = _retailCamControlPanelContext.AreaGroupTypeView.Where(w => w.CompanyId == accessToken.CompanyID).Select(s => s.CompanyId).ToList();

                    // The role test is an exact, case-sensitive string comparison; any other role
                    // value, including a different casing, is filtered.
                    if (accessToken.Role != "superadmin")
                    {
                        // Keeps upstream rows whose CompanyId is in the local list, so an empty
                        // list leaves the caller an empty value array rather than an error.
                        var accessibleValues = responseContent.value.Where(w => accessibleIdList.Contains(w.CompanyId)).ToList();
                        responseContent.value = accessibleValues;
                    }

                    //convert to json object
                    var jsonObj = JObject.Parse(response.Content);

                    // OData puts "@odata.count" in the body when the client asks for $count; the
                    // raw JSON is reparsed to copy it into count, and count is left untouched when
                    // the key is absent.
                    if (jsonObj["@odata.count"] != null)
                    {
                        responseContent.count = Convert.ToInt64(jsonObj["@odata.count"]);
                    }

                    // Returns the possibly filtered envelope as JSON.
                    result = responseContent.ToJsonResult();
                }
                else
                {
                    // A non-OK upstream status is reported as a server error carrying the upstream
                    // body text.
                    result = InternalServerErrorResponse(response.Content);
                }
            }
            catch (Exception ex)
            {
                // Any exception, including malformed JSON or a failed database query, becomes a
                // server error with the exception details.
                result = InternalServerErrorResponse(ex.GetExceptionDetails());
            }
            return result;
        }
        #endregion
        #region ReportDashboardTagView

        /// <summary>
        /// Same read-and-filter flow as AreaGroupTypeView, but rows are matched by their own Id
        /// against the tags of the caller's company.
        /// </summary>
        [HttpGet]
        public IActionResult ReportDashboardTagView()
        {
            IActionResult result;
            try
            {
                var accessToken = GetDecryptedAccessToken();

                if (accessToken.IsNullOrEmpty())
                    return NotAllowedResponse();

                var response = Utility.QueryOdata(Request, "ReportDashboardTagView");

                if (response.StatusCode == HttpStatusCode.OK)
                {
                    var responseContent = JsonConvert.DeserializeObject<ODataResponse<ReportDashboardTagView>>(response.Content);

                    // Get the list of ids so we don't query each one for efficiency
                    var userList = responseContent.value.Select(s => s.Id).ToList();
                    // Collects the Id of every tag row in the local view whose CompanyId equals
                    // the token's CompanyID.
                    var accessibleIdList = _retailCamControlPanelContext.ReportDashboardTagView.Where(w => w.CompanyId == accessToken.CompanyID).Select(s => s.Id).ToList();

                    if (accessToken.Role != "superadmin")
                    {
                        // Example: local IDs [3, 8] and upstream rows with Ids 3, 5 and 8 leave
                        // rows 3 and 8.
                        var accessibleValues = responseContent.value.Where(w => accessibleIdList.Contains(w.Id)).ToList();
                        responseContent.value = accessibleValues;
                    }

                    //convert to json object
                    var jsonObj = JObject.Parse(response.Content);

                    if (jsonObj["@odata.count"] != null)
                    {
                        responseContent.count = Convert.ToInt64(jsonObj["@odata.count"]);
                    }

                    result = responseContent.ToJsonResult();
                }
                else
                {
                    // Unlike AreaGroupTypeView, the whole response object is serialized for the
                    // error payload, not just its content.
                    var responseContent = response.Serialize();
                    result = InternalServerErrorResponse(responseContent);
                }
            }
            catch (Exception ex)
            {
                result = InternalServerErrorResponse(ex.GetExceptionDetails());
            }
            return result;
        }

        /// <summary>
        /// Creates a report dashboard tag by forwarding the request body to the OData entity set;
        /// any caller with a decryptable token may post.
        /// </summary>
        [HttpPost]
        public IActionResult PostReportDashboardTags()
        {
            try
            {
                // The token arrives as two headers, which are decrypted together below.
                string AccessToken = (string)Request.Headers["AccessToken"];
                string AToken = (string)Request.Headers["AToken"];
                // A null result means the headers could not be turned into a token, and the call
                // is rejected with 401 before anything is forwarded.
                AccessToken accessToken = Utility.DecryptHexAccessToken(AccessToken, AToken, "");
                if (accessToken == null)
                {
                    return Unauthorized();
                }

                var entityName = "ReportDashboardTags";

                // PostOdataEntity takes the body straight from Request, which is why this action
                // declares no body parameter.
                var response = Utility.PostOdataEntity(Request, entityName);
                // Only 200 OK counts as success; any other upstream status, such as 201, yields a
                // bare 400.
                if (response.StatusCode != System.Net.HttpStatusCode.OK)
                {
                    return BadRequest();
                }
                else
                {
                    // The created data is read as an ODataResponse envelope and echoed to the
                    // client with 200.
                    var responseContent = JsonConvert.DeserializeObject<ODataResponse<ReportDashboardTags>>(response.Content);
                    return Ok(responseContent);
                }

            }
            catch (Exception ex)
            {
                // Every exception becomes a 400 with no body, so the cause is not passed to the
                // client.
                return BadRequest();
            }

        }


        /// <summary>
        /// Updates a report dashboard tag; non-superadmin callers may only patch tags whose Id
        /// belongs to their company.
        /// </summary>
        [HttpPatch]
        public IActionResult UpdateReportDashboardTags([FromBody] object entity)
        {
            try
            {
                string AccessToken = (string)Request.Headers["AccessToken"];
                string AToken = (string)Request.Headers["AToken"];
                AccessToken accessToken = Utility.DecryptHexAccessToken(AccessToken, AToken, "");
                if (accessToken == null)
                {
                    return Unauthorized();
                }


                // Builds the company's tag IDs as strings and checks that the body's Id is among
                // them; a body without an Id, or with another company's Id, gets 401.
                if (accessToken.Role != "superadmin" && !HasAccessibleEntityId(_retailCamControlPanelContext.ReportDashboardTagView.Where(w => w.CompanyId == accessToken.CompanyID).Select(s => s.Id).ToList().Select(s => s.ToString()), entity))
                {
                    return Unauthorized();
                }
                // The bound body object, not the raw request stream, is what gets sent upstream.
                var response = Utility.PatchOdataEntity(Request, "ReportDashboardTags", entity);
                // A successful OData update answers 204 No Content, so any other status is mapped
                // to 400.
                if (response.StatusCode != System.Net.HttpStatusCode.NoContent)
                {
                    return BadRequest();
                }
                else
                {
                    return NoContent();
                }

            }
            catch (Exception ex)
            {
                return BadRequest();
            }

        }


        /// <summary>
        /// Deletes a report dashboard tag under the same ownership rule as the update.
        /// </summary>
        [HttpDelete]
        public IActionResult DeleteReportDashboardTags([FromBody] object entity)
        {
            try
            {
                string AccessToken = (string)Request.Headers["AccessToken"];
                string AToken = (string)Request.Headers["AToken"];
                AccessToken accessToken = Utility.DecryptHexAccessToken(AccessToken, AToken, "");
                if (accessToken == null)
                {
                    return Unauthorized();
                }
                // Same ownership check as the patch: the body's Id must be one of the company's
                // tag IDs unless the role is superadmin.
                if (accessToken.Role != "superadmin" && !HasAccessibleEntityId(_retailCamControlPanelContext.ReportDashboardTagView.Where(w => w.CompanyId == accessToken.CompanyID).Select(s => s.Id).ToList().Select(s => s.ToString()), entity))
                {
                    return Unauthorized();
                }
                // Delete passes the body serialized to a string, whereas patch passes the object
                // itself.
                var response = Utility.DeleteOdataEntity(Request, "ReportDashboardTags", entity.Serialize());
                if (response.StatusCode != System.Net.HttpStatusCode.NoContent)
                {
                    return BadRequest();
                }
                else
                {
                    return NoContent();
                }

            }
            catch (Exception ex)
            {
                return BadRequest();
            }

        }

        #endregion

        /// <summary>
        /// Reports whether the request body's Id is one of the accessible IDs, both compared as
        /// strings.
        /// </summary>
        private static bool HasAccessibleEntityId(IEnumerable<string> accessibleIds, object entity)
        {
            // The body is serialized and reparsed so its properties can be read by name; "Id",
            // "id" and "ID" all match, and a body that is not a JSON object makes JObject.Parse
            // throw, which the calling action turns into 400.
            var id = JObject.Parse(entity.Serialize()).GetValue("Id", StringComparison.OrdinalIgnoreCase);
            // Example: accessible IDs 5 and 12 become "5" and "12", and a body {"id": 12} yields
            // the token text "12", so the result is true; a body with no Id property returns
            // false.
            return id != null && accessibleIds.Contains(id.ToString(), StringComparer.OrdinalIgnoreCase);
        }

        #region Report Dashboard Tag Types
        /// <summary>
        /// Same read-and-filter flow as ReportDashboardTagView, applied to the tag type view.
        /// </summary>
        [HttpGet]
        public IActionResult GetReportDashboardTagTypeView()
        {
            IActionResult result;
            try
            {
                var accessToken = GetDecryptedAccessToken();

                if (accessToken.IsNullOrEmpty())
                    return NotAllowedResponse();

                var response = Utility.QueryOdata(Request, "ReportDashboardTagTypeView");

                if (response.StatusCode == HttpStatusCode.OK)
                {
                    var responseContent = JsonConvert.DeserializeObject<ODataResponse<ReportDashboardTagTypeView>>(response.Content);

                    // Get the list of ids so we don't query each one for efficiency
                    var userList = responseContent.value.Select(s => s.Id).ToList();
                    // Tag type IDs are taken from rows whose CompanyId equals the caller's
                    // CompanyID.
                    var accessibleIdList = _retailCamControlPanelContext.ReportDashboardTagTypeView.Where(w => w.CompanyId == accessToken.CompanyID).Select(s => s.Id).ToList();

                    if (accessToken.Role != "superadmin")
                    {
                        var accessibleValues = responseContent.value.Where(w => accessibleIdList.Contains(w.Id)).ToList();
                        responseContent.value = accessibleValues;
                    }

                    //convert to json object
                    var jsonObj = JObject.Parse(response.Content);

                    if (jsonObj["@odata.count"] != null)
                    {
                        responseContent.count = Convert.ToInt64(jsonObj["@odata.count"]);
                    }

                    result = responseContent.ToJsonResult();
                }
                else
                {
                    var responseContent = response.Serialize();
                    result = InternalServerErrorResponse(responseContent);
                }
            }
            catch (Exception ex)
            {
                result = InternalServerErrorResponse(ex.GetExceptionDetails());
            }
            return result;
        }


        /// <summary>
        /// Creates a report dashboard tag type; it mirrors PostReportDashboardTags, including 200
        /// as the only success status.
        /// </summary>
        [HttpPost]
        public IActionResult PostReportDashboardTagTypes()
        {
            try
            {
                string AccessToken = (string)Request.Headers["AccessToken"];
                string AToken = (string)Request.Headers["AToken"];
                AccessToken accessToken = Utility.DecryptHexAccessToken(AccessToken, AToken, "");
                if (accessToken == null)
                {
                    return Unauthorized();
                }

                var entityName = "ReportDashboardTagTypes";

                var response = Utility.PostOdataEntity(Request, entityName);
                if (response.StatusCode != System.Net.HttpStatusCode.OK)
                {
                    return BadRequest();
                }
                else
                {
                    var responseContent = JsonConvert.DeserializeObject<ODataResponse<ReportDashboardTagTypes>>(response.Content);
                    return Ok(responseContent);
                }

            }
            catch (Exception ex)
            {
                return BadRequest();
            }

        }


        /// <summary>
        /// Updates a report dashboard tag type, allowed for non-superadmins only when the body's Id
        /// is a tag type of their company.
        /// </summary>
        [HttpPatch]
        public IActionResult UpdateReportDashboardTagTypes([FromBody] object entity)
        {
            try
            {
                string AccessToken = (string)Request.Headers["AccessToken"];
                string AToken = (string)Request.Headers["AToken"];
                AccessToken accessToken = Utility.DecryptHexAccessToken(AccessToken, AToken, "");
                if (accessToken == null)
                {
                    return Unauthorized();
                }


                // Ownership is checked against ReportDashboardTagTypeView, not the tag view used
                // by the tag actions.
                if (accessToken.Role != "superadmin" && !HasAccessibleEntityId(_retailCamControlPanelContext.ReportDashboardTagTypeView.Where(w => w.CompanyId == accessToken.CompanyID).Select(s => s.Id).ToList().Select(s => s.ToString()), entity))
                {
                    return Unauthorized();
                }
                var response = Utility.PatchOdataEntity(Request, "ReportDashboardTagTypes", entity);
                if (response.StatusCode != System.Net.HttpStatusCode.NoContent)
                {
                    return BadRequest();
                }
                else
                {
                    return NoContent();
                }

            }
            catch (Exception ex)
            {
                return BadRequest();
            }

        }


        /// <summary>
        /// Deletes a report dashboard tag type under the same ownership rule as its update.
        /// </summary>
        [HttpDelete]
        public IActionResult DeleteReportDashboardTagTypes([FromBody] object entity)
        {
            try
            {
                string AccessToken = (string)Request.Headers["AccessToken"];
                string AToken = (string)Request.Headers["AToken"];
                AccessToken accessToken = Utility.DecryptHexAccessToken(AccessToken, AToken, "");
                if (accessToken == null)
                {
                    return Unauthorized();
                }
                if (accessToken.Role != "superadmin" && !HasAccessibleEntityId(_retailCamControlPanelContext.ReportDashboardTagTypeView.Where(w => w.CompanyId == accessToken.CompanyID).Select(s => s.Id).ToList().Select(s => s.ToString()), entity))
                {
                    return Unauthorized();
                }
                // As with tags, success means the upstream answered 204; anything else is a 400.
                var response = Utility.DeleteOdataEntity(Request, "ReportDashboardTagTypes", entity.Serialize());
                if (response.StatusCode != System.Net.HttpStatusCode.NoContent)
                {
                    return BadRequest();
                }
                else
                {
                    return NoContent();
                }

            }
            catch (Exception ex)
            {
                return BadRequest();
            }

        }

        #endregion

        #region AreaGroupView
        /// <summary>
        /// Reads AreaGroupView and, for non-superadmin callers, keeps rows whose BranchId appears
        /// among the branches listed for the caller's company.
        /// </summary>
        [HttpGet]
        public JsonResult AreaGroupView()
        {
            var result = new JsonResult(string.Empty);
            try
            {
                var accessToken = GetDecryptedAccessToken();

                if (accessToken.IsNullOrEmpty())
                    return NotAllowedResponse();

                var response = Utility.QueryOdata(Request, "AreaGroupView");

                if (response.StatusCode == HttpStatusCode.OK)
                {
                    var responseContent = JsonConvert.DeserializeObject<ODataResponse<AreaGroupView>>(response.Content);

                    // Get the list of ids so we don't query each one for efficiency
                    var userList = responseContent.value.Select(s => s.BranchId).ToList();
                    // The key here is BranchId, taken from the local view's rows for the caller's
                    // company.
                    var accessibleIdList = _retailCamControlPanelContext.AreaGroupView.Where(w => w.CompanyId == accessToken.CompanyID).Select(s => s.BranchId).ToList();

                    if (accessToken.Role != "superadmin")
                    {
                        // Example: local branch IDs [2, 4] keep upstream rows with BranchId 2 or 4
                        // and drop a row with BranchId 9.
                        var accessibleValues = responseContent.value.Where(w => accessibleIdList.Contains(w.BranchId)).ToList();
                        responseContent.value = accessibleValues;
                    }

                    //convert to json object
                    var jsonObj = JObject.Parse(response.Content);

                    if (jsonObj["@odata.count"] != null)
                    {
                        responseContent.count = Convert.ToInt64(jsonObj["@odata.count"]);
                    }

                    result = responseContent.ToJsonResult();
                }
                else
                {
                    result = InternalServerErrorResponse(response.Content);
                }
            }
            catch (Exception ex)
            {
                result = InternalServerErrorResponse(ex.GetExceptionDetails());
            }
            return result;
        }
        #endregion

        #region LocationAreaLinks
        /// <summary>
        /// Reads LocationAreaLinks and, for non-superadmin callers, keeps links whose LocationId is
        /// a location of the caller's company.
        /// </summary>
        [HttpGet]
        public JsonResult LocationAreaLinks()
        {
            var result = new JsonResult(string.Empty);
            try
            {
                var accessToken = GetDecryptedAccessToken();

                if (accessToken.IsNullOrEmpty())
                    return NotAllowedResponse();

                var response = Utility.QueryOdata(Request, "LocationAreaLinks");

                if (response.StatusCode == HttpStatusCode.OK)
                {
                    var responseContent = JsonConvert.DeserializeObject<ODataResponse<LocationAreaLinks>>(response.Content);

                    // Get the list of ids so we don't query each one for efficiency
                    var accessibleIdList = _retailCamControlPanelContext.Locations.Where(w => w.CompanyId == accessToken.CompanyID).Select(s => s.Id).ToList();

                    if (accessToken.Role != "superadmin")
                    {
                        // Ownership comes from the Locations table rather than from a view of the
                        // same entity, matched on each link's LocationId.
                        var accessibleValues = responseContent.value.Where(w => accessibleIdList.Contains(w.LocationId)).ToList();
                        responseContent.value = accessibleValues;
                    }

                    //convert to json object
                    var jsonObj = JObject.Parse(response.Content);

                    if (jsonObj["@odata.count"] != null)
                    {
                        responseContent.count = Convert.ToInt64(jsonObj["@odata.count"]);
                    }

                    result = responseContent.ToJsonResult();
                }
                else
                {
                    var responseContent = response.Serialize();
                    result = InternalServerErrorResponse(responseContent);
                }
            }
            catch (Exception ex)
            {
                result = InternalServerErrorResponse(ex.GetExceptionDetails());
            }
            return result;
        }
        #endregion

        #region AreaSpaceConfigurations
        /// <summary>
        /// Reads AreaSpaceConfigurations and, for non-superadmin callers, keeps configurations
        /// whose area sits in a branch of the caller's company.
        /// </summary>
        [HttpGet]
        public JsonResult AreaSpaceConfigurations()
        {
            var result = new JsonResult(string.Empty);
            try
            {
                var accessToken = GetDecryptedAccessToken();

                if (accessToken.IsNullOrEmpty())
                    return NotAllowedResponse();

                var response = Utility.QueryOdata(Request, "AreaSpaceConfigurations");

                if (response.StatusCode == HttpStatusCode.OK)
                {
                    var responseContent = JsonConvert.DeserializeObject<ODataResponse<AreaSpaceConfigurations>>(response.Content);

                    // Get the list of ids so we don't query each one for efficiency
                    var accessibleBranchIdList = _retailCamControlPanelContext.Ffbranches.Where(w => w.CompanyId == accessToken.CompanyID).Select(s => s.Id).ToList();
                    // Ownership is resolved in two steps, company to branches, then branches to
                    // areas; e.g. branches [10, 11] with areas 100 in branch 10 and 200 in branch
                    // 12 give [100].
                    var accessibleIdList = _retailCamControlPanelContext.Ffareas.Where(w => accessibleBranchIdList.Contains(w.BranchId)).Select(s => s.Id).ToList();

                    if (accessToken.Role != "superadmin")
                    {
                        // Configurations are matched on AreaId, so with the area list [100] only
                        // rows for area 100 remain.
                        var accessibleValues = responseContent.value.Where(w => accessibleIdList.Contains(w.AreaId)).ToList();
                        responseContent.value = accessibleValues;
                    }

                    //convert to json object
                    var jsonObj = JObject.Parse(response.Content);

                    if (jsonObj["@odata.count"] != null)
                    {
                        responseContent.count = Convert.ToInt64(jsonObj["@odata.count"]);
                    }

                    result = responseContent.ToJsonResult();
                }
                else
                {
                    var responseContent = response.Serialize();
                    result = InternalServerErrorResponse(responseContent);
                }
            }
            catch (Exception ex)
            {
                result = InternalServerErrorResponse(ex.GetExceptionDetails());
            }
            return result;
        }
        #endregion

    }
}
