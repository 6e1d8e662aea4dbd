/*
 * Serves read-only GET endpoints that pass the caller's OData query to a named upstream set
 * through Utility.QueryOdata and return the rows as JSON, narrowed to the caller's company unless
 * the token role is "superadmin". Every action runs the same steps in order: read the decrypted
 * access token, stop with NotAllowedResponse if it is empty, query upstream, deserialize a 200
 * body into ODataResponse<T>, filter the rows, copy "@odata.count" from the raw body, and return.
 * Filtering either matches rows against ids loaded from _retailCamControlPanelContext or compares
 * row fields with values carried in the token. Any non-200 upstream reply and any exception both
 * become an internal server error result.
 */
using System;
using System.Linq;
using System.Net;
using DataManagerAPI.Databases.RetailCamControlPanel;
using DataManagerAPI.Helpers;
using DataManagerAPI.ViewModels;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;

namespace DataManagerAPI.Controllers
{
    public partial class OdataController : ControllerBase
    {
        /// <summary>
        /// Returns site-to-group link rows, keeping for non-superadmin callers only rows whose
        /// BranchId belongs to a branch of the caller's company.
        /// </summary>
        [HttpGet]
        public JsonResult SiteGroupLinks()
        {
            try
            {
                // The token is read before anything else, so a caller without a usable token never
                // causes an upstream query or a database read.
                var decryptedAccessToken = GetDecryptedAccessToken();
                if (decryptedAccessToken.IsNullOrEmpty()) return NotAllowedResponse();
                // The entity set name is passed as a literal, while the incoming Request supplies
                // the query options that are forwarded.
                var result = Utility.QueryOdata(Request, "SiteGroupLinks");
                if (result.StatusCode == HttpStatusCode.OK)
                {
                    var jsonResult = JsonConvert.DeserializeObject<ODataResponse<SiteGroupLinks>>(result.Content);
                    var IdList = jsonResult.value.Select(s => s.BranchId).ToList();
                    
                    // Loads the ids of every Ffbranches row whose CompanyId equals the token's
                    // CompanyID, and ToList materializes them so the Contains check below runs in
                    // memory. For example, if the company owns branches 4 and 9, a row with
                    // BranchId 9 is kept and one with BranchId 12 is dropped.
                    var accessibleIdList = _retailCamControlPanelContext.Ffbranches.Where(w => w.CompanyId == decryptedAccessToken.CompanyID).Select(s => s.Id).ToList();
                    // Plain C# string equality is ordinal and case-sensitive, so only the exact
                    // role "superadmin" skips the filter.
                    if (decryptedAccessToken.Role != "superadmin")
                    {
                        var finalList = jsonResult.value.Where(w => accessibleIdList.Contains(w.BranchId)).ToList();
                        jsonResult.value = finalList;
                    }
                    // The raw body is parsed a second time so the count can be read by its literal
                    // "@odata.count" key; when the key is absent, count keeps whatever
                    // deserialization set.
                    var data = JObject.Parse(result.Content);
                    if (data["@odata.count"] != null)
                    {
                        jsonResult.count = Convert.ToInt64(data["@odata.count"]);
                    }
                    
                    return jsonResult.ToJsonResult();
                }
                else
                {
                    // The whole upstream response object is serialized into the error message, so
                    // the caller sees the upstream status and content.
                    var errorMessage = result.Serialize();
                    return InternalServerErrorResponse(errorMessage);
                }
            }
            catch (Exception ex)
            {
                // Exceptions from the token read, deserialization, the database query or count
                // conversion all end here instead of propagating.
                return InternalServerErrorResponse(ex.GetExceptionDetails());
            }
        }

        /// <summary>
        /// Returns company rows per server; non-superadmin callers get only rows matching both
        /// their server and their company.
        /// </summary>
        [HttpGet]
        public JsonResult AllServerCompanies()
        {
            try
            {
                var decryptedAccessToken = GetDecryptedAccessToken();
                if (decryptedAccessToken.IsNullOrEmpty()) return NotAllowedResponse();
                var result = Utility.QueryOdata(Request, "AllServerCompanies");
                if (result.StatusCode == HttpStatusCode.OK)
                {
                    var jsonResult = JsonConvert.DeserializeObject<ODataResponse<AllServerCompanies>>(result.Content);
                    var IdList = jsonResult.value.Select(s => s.CompanyId).ToList();
                    
                    if (decryptedAccessToken.Role != "superadmin")
                    {
                        // Both conditions must hold: a row for the caller's CompanyId on another
                        // ServerGuid, or the same server with another company, is removed.
                        var finalList = jsonResult.value.Where(w => w.ServerGuid == decryptedAccessToken.ServerGUID && w.CompanyId == decryptedAccessToken.CompanyID).ToList();
                        jsonResult.value = finalList;
                    }
                    var data = JObject.Parse(result.Content);
                    if (data["@odata.count"] != null)
                    {
                        jsonResult.count = Convert.ToInt64(data["@odata.count"]);
                    }
                    
                    return jsonResult.ToJsonResult();
                }
                else
                {
                    var errorMessage = result.Serialize();
                    return InternalServerErrorResponse(errorMessage);
                }
            }
            catch (Exception ex)
            {
                return InternalServerErrorResponse(ex.GetExceptionDetails());
            }
        }

        /// <summary>
        /// Returns user rows per server, filtered for non-superadmin callers by the same server and
        /// company pair as AllServerCompanies.
        /// </summary>
        [HttpGet]
        public JsonResult AllServerUsers()
        {
            try
            {
                var decryptedAccessToken = GetDecryptedAccessToken();
                if (decryptedAccessToken.IsNullOrEmpty()) return NotAllowedResponse();
                var result = Utility.QueryOdata(Request, "AllServerUsers");
                if (result.StatusCode == HttpStatusCode.OK)
                {
                    var jsonResult = JsonConvert.DeserializeObject<ODataResponse<AllServerUsers>>(result.Content);
                    var IdList = jsonResult.value.Select(s => s.CompanyId).ToList();
                   
                    if (decryptedAccessToken.Role != "superadmin")
                    {
                        // The match uses ServerGUID and CompanyID from the token, with no database
                        // lookup, so the result depends only on what the token carries.
                        var finalList = jsonResult.value.Where(w => w.ServerGuid == decryptedAccessToken.ServerGUID && w.CompanyId == decryptedAccessToken.CompanyID).ToList();
                        jsonResult.value = finalList;
                    }
                    var data = JObject.Parse(result.Content);
                    if (data["@odata.count"] != null)
                    {
                        jsonResult.count = Convert.ToInt64(data["@odata.count"]);
                    }
                    return jsonResult.ToJsonResult();
                }
                else
                {
                    var errorMessage = result.Serialize();
                    return InternalServerErrorResponse(errorMessage);
                }
            }
            catch (Exception ex)
            {
                return InternalServerErrorResponse(ex.GetExceptionDetails());
            }
        }

        /// <summary>
        /// Returns camera version rows with no role-based filtering: any caller whose token is not
        /// empty receives every row the upstream query yields.
        /// </summary>
        [HttpGet]
        public JsonResult FfCameraVersions()
        {
            try
            {
                var decryptedAccessToken = GetDecryptedAccessToken();
                if (decryptedAccessToken.IsNullOrEmpty()) return NotAllowedResponse();
                // The set name here is spelled "FfcameraVersions", which differs in case from the
                // action name.
                var result = Utility.QueryOdata(Request, "FfcameraVersions");
                if (result.StatusCode == HttpStatusCode.OK)
                {
                    var jsonResult = JsonConvert.DeserializeObject<ODataResponse<FfcameraVersions>>(result.Content);
                    var data = JObject.Parse(result.Content);
                    if (data["@odata.count"] != null)
                    {
                        jsonResult.count = Convert.ToInt64(data["@odata.count"]);
                    }
                    return jsonResult.ToJsonResult();
                }
                else
                {
                    var errorMessage = result.Serialize();
                    return InternalServerErrorResponse(errorMessage);
                }
            }
            catch (Exception ex)
            {
                return InternalServerErrorResponse(ex.GetExceptionDetails());
            }
        }

        /// <summary>
        /// Returns camera rows, keeping for non-superadmin callers only cameras whose Serial is
        /// registered to the caller's company code.
        /// </summary>
        [HttpGet]
        public JsonResult FfCameras()
        {
            try
            {
                var decryptedAccessToken = GetDecryptedAccessToken();
                if (decryptedAccessToken.IsNullOrEmpty()) return NotAllowedResponse();
                
                var result = Utility.QueryOdata(Request, "Ffcameras");
                if (result.StatusCode == HttpStatusCode.OK)
                {
                    var jsonResult = JsonConvert.DeserializeObject<ODataResponse<Ffcameras>>(result.Content);
                    var IdList = jsonResult.value.Select(s => s.Serial).ToList();

                    // This lookup keys on the token's CompanyCode and matches cameras by Serial,
                    // unlike the branch-based actions that key on CompanyID and match by id.
                    var accessibleIdList = _retailCamControlPanelContext.Ffcameras.Where(w => w.CompanyCode == decryptedAccessToken.CompanyCode).Select(s => s.Serial).ToList();
                    if (decryptedAccessToken.Role != "superadmin")
                    {
                        var finalList = jsonResult.value.Where(w => accessibleIdList.Contains(w.Serial)).ToList();
                        jsonResult.value = finalList;
                    }
                    var data = JObject.Parse(result.Content);
                    if (data["@odata.count"] != null)
                    {
                        jsonResult.count = Convert.ToInt64(data["@odata.count"]);
                    }
                    
                    return jsonResult.ToJsonResult();
                }
                else
                {
                    var errorMessage = result.Serialize();
                    return InternalServerErrorResponse(errorMessage);
                }
            }
            catch (Exception ex)
            {
                return InternalServerErrorResponse(ex.GetExceptionDetails());
            }
        }

        /// <summary>
        /// Returns counter health rows; non-superadmin callers get only rows whose ServerGuid and
        /// CompanyCode both equal the token's values.
        /// </summary>
        [HttpGet]
        public JsonResult CounterHealthChecks()
        {
            try
            {
                var decryptedAccessToken = GetDecryptedAccessToken();
                if (decryptedAccessToken.IsNullOrEmpty()) return NotAllowedResponse();
                var result = Utility.QueryOdata(Request, "CounterHealthChecks");
                if (result.StatusCode == HttpStatusCode.OK)
                {
                    var jsonResult = JsonConvert.DeserializeObject<ODataResponse<CounterHealthChecks>>(result.Content);
                    var IdList = jsonResult.value.Select(s => s.Serial).ToList();

                    if (decryptedAccessToken.Role != "superadmin")
                    {
                        // CompanyCode is compared here, not CompanyID, so a token whose code is
                        // empty matches only rows whose code is also empty.
                        var finalList = jsonResult.value.Where(w => w.ServerGuid == decryptedAccessToken.ServerGUID && w.CompanyCode == decryptedAccessToken.CompanyCode).ToList();
                        jsonResult.value = finalList;
                    }
                    var data = JObject.Parse(result.Content);
                    if (data["@odata.count"] != null)
                    {
                        jsonResult.count = Convert.ToInt64(data["@odata.count"]);
                    }
                    return jsonResult.ToJsonResult();
                }
                else
                {
                    var errorMessage = result.Serialize();
                    return InternalServerErrorResponse(errorMessage);
                }
            }
            catch (Exception ex)
            {
                return InternalServerErrorResponse(ex.GetExceptionDetails());
            }
        }

        /// <summary>
        /// Returns site profile rows, filtered for non-superadmin callers by the same company
        /// branch id list as SiteGroupLinks.
        /// </summary>
        [HttpGet]
        public JsonResult SiteProfileDetails()
        {
            try
            {
                var decryptedAccessToken = GetDecryptedAccessToken();
                if (decryptedAccessToken.IsNullOrEmpty()) return NotAllowedResponse();
                var result = Utility.QueryOdata(Request, "SiteProfileDetails");
                if (result.StatusCode == HttpStatusCode.OK)
                {
                    var jsonResult = JsonConvert.DeserializeObject<ODataResponse<SiteProfileDetails>>(result.Content);
                    var IdList = jsonResult.value.Select(s => s.BranchId).ToList();

                    // Same branch list as in SiteGroupLinks: ids of Ffbranches rows belonging to
                    // the token's CompanyID.
                    var accessibleIdList = _retailCamControlPanelContext.Ffbranches.Where(w => w.CompanyId == decryptedAccessToken.CompanyID).Select(s => s.Id).ToList();
                    if (decryptedAccessToken.Role != "superadmin")
                    {
                        var finalList = jsonResult.value.Where(w => accessibleIdList.Contains(w.BranchId)).ToList();
                        jsonResult.value = finalList;
                    }
                    var data = JObject.Parse(result.Content);
                    if (data["@odata.count"] != null)
                    {
                        jsonResult.count = Convert.ToInt64(data["@odata.count"]);
                    }

                    return jsonResult.ToJsonResult();
                }
                else
                {
                    var errorMessage = result.Serialize();
                    return InternalServerErrorResponse(errorMessage);
                }
            }
            catch (Exception ex)
            {
                return InternalServerErrorResponse(ex.GetExceptionDetails());
            }
        }

        /// <summary>
        /// Returns site health rows. For non-superadmin callers a row's TypeId is read as text
        /// holding a branch id, and the row survives only if that branch belongs to the caller's
        /// company.
        /// </summary>
        [HttpGet]
        public JsonResult SiteHealthChecks()
        {
            try
            {
                var decryptedAccessToken = GetDecryptedAccessToken();
                if (decryptedAccessToken.IsNullOrEmpty()) return NotAllowedResponse();
                var result = Utility.QueryOdata(Request, "SiteHealthChecks");
                if (result.StatusCode == HttpStatusCode.OK)
                {
                    // One variable serves as the out target for every TryParse in the lambdas
                    // below, and it is captured by them. Within a single predicate call the parse
                    // writes it and the following Contains reads it, so the value checked is
                    // always the one parsed from that row.
                    long tmpTypeId = 0;
                    var jsonResult = JsonConvert.DeserializeObject<ODataResponse<SiteHealthChecks>>(result.Content);
                    // The TryParse guard runs before Convert.ToInt64, so only strings that parse
                    // as a long reach the conversion and it cannot throw on bad text.
                    var IdList = jsonResult.value.Where(w => w.Type == 2 && !string.IsNullOrEmpty(w.TypeId) && long.TryParse(w.TypeId, out tmpTypeId)).Select(s => Convert.ToInt64(s.TypeId)).ToList();

                    // Branch ids owned by the caller's company, used to test each parsed TypeId.
                    var accessibleIdList = _retailCamControlPanelContext.Ffbranches.Where(w => w.CompanyId == decryptedAccessToken.CompanyID).Select(s => s.Id).ToList();
                    if (decryptedAccessToken.Role != "superadmin")
                    {
                        // Only Type 2 rows are kept, and only when their TypeId parses as a
                        // branch id in the list above. Rows of other types, or with a TypeId that
                        // is not a whole number, are dropped.
                        var finalList = jsonResult.value.Where(w => w.Type == 2 && long.TryParse(w.TypeId, out tmpTypeId) && accessibleIdList.Contains(tmpTypeId)).ToList();
                        // The && chain short-circuits left to right. A row with Type 2 and TypeId
                        // "9" is kept when branch 9 is in the list. With TypeId "abc" the parse
                        // fails and Contains is never reached.
                        jsonResult.value = finalList;
                    }
                    // Count is read from the raw body, as in the other actions.
                    var data = JObject.Parse(result.Content);
                    if (data["@odata.count"] != null)
                    {
                        jsonResult.count = Convert.ToInt64(data["@odata.count"]);
                    }

                    return jsonResult.ToJsonResult();
                }
                else
                {
                    var errorMessage = result.Serialize();
                    return InternalServerErrorResponse(errorMessage);
                }
            }
            catch (Exception ex)
            {
                return InternalServerErrorResponse(ex.GetExceptionDetails());
            }
        }
    }
}
