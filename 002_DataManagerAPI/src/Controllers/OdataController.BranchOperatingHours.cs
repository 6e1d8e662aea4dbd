/*
 * Serves six GET endpoints that pass the caller's query on to an OData service and trim the
 * returned rows to what the caller's access token allows. Every action follows the same path:
 * decrypt the token, reject the request if it is empty, forward the request through
 * Utility.QueryOdata with a fixed entity set name, deserialize the body into ODataResponse<T>,
 * narrow value unless the role is exactly "superadmin", copy @odata.count from the raw JSON, and
 * return the result as JSON. The narrowing rule differs per endpoint and reads
 * _retailCamControlPanelContext or token fields. Upstream failures and thrown exceptions both
 * become internal-server-error results.
 */
using DataManagerAPI.Databases.RetailCamControlPanel;
using DataManagerAPI.Helpers;
using DataManagerAPI.ViewModels;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace DataManagerAPI.Controllers
{
    public partial class OdataController : ControllerBase
    {
        /// <summary>
        /// Returns branch operating hours; a caller who is not a superadmin sees only rows for
        /// branches of the token's company that also have operating-hours rows in the local
        /// database.
        /// </summary>
        [HttpGet]
        public JsonResult FfbranchOperatingHours()
        {
            // Every branch assigns res, so the single return at the end always has a value.
            JsonResult res;
            try
            {
                // An empty token stops the request before any upstream or database call is made.
                AccessToken decryptedAccessToken = GetDecryptedAccessToken();
                if (decryptedAccessToken.IsNullOrEmpty())
                {
                    res = NotAllowedResponse();
                }
                else
                {
                    // The incoming Request is passed along so its OData query options reach the
                    // upstream service; the second argument names the entity set to query.
                    IRestResponse odataResponse = Utility.QueryOdata(
                        Request,
                        "FfbranchOperatingHours"
                        );

                    // Only a 200 is treated as success; any other upstream status, such as 404,
                    // goes to the else branch and is reported as an internal server error.
                    if (odataResponse.StatusCode == HttpStatusCode.OK)
                    {
                        // If the body has no value array, the Select below throws, and the catch
                        // turns that into a 500.
                        ODataResponse<FfbranchOperatingHours> parsedInput = JsonConvert.DeserializeObject<ODataResponse<FfbranchOperatingHours>>(odataResponse.Content);

                        List<long> parsedContentIdList = parsedInput.value.Select(s => s.BranchId).ToList();

                        // ToList runs the query at this point, so both lists are plain in-memory
                        // lists when the filter below uses them.
                        List<long> thisUserBranchId = _retailCamControlPanelContext.Ffbranches.Where(w => w.CompanyId == decryptedAccessToken.CompanyID).Select(s => s.Id).ToList();
                        // These are branch ids, not row ids. For example, with company branches
                        // {3, 7} and local operating-hours rows only for branch 7, this list holds
                        // 7 once per such row, so upstream rows for branches 3, 7 and 9 shrink to
                        // the branch-7 rows.
                        List<long> accessibleIdList = _retailCamControlPanelContext.FfbranchOperatingHours.Where(w => thisUserBranchId.Contains(w.BranchId))
                            .Select(s => s.BranchId).ToList();

                        // The role comparison is an exact, case-sensitive string match; any other
                        // role, including a differently cased "SuperAdmin", gets filtered results.
                        if (decryptedAccessToken.Role != "superadmin")
                        {
                            List<FfbranchOperatingHours> parsedContent = parsedInput.value.Where(w => accessibleIdList.Contains(w.BranchId)).ToList();
                            parsedInput.value = parsedContent;
                        }

                        // The body is parsed a second time as a JObject so the "@odata.count" key
                        // can be read directly.
                        JObject parsedJson = JObject.Parse(odataResponse.Content);

                        // When the key is absent, count keeps whatever deserialization gave it.
                        // When present, its number is copied as the upstream service reported it,
                        // so the role filter above does not change it; for example,
                        // "@odata.count": 42 yields count 42 even if fewer rows remain.
                        if (parsedJson["@odata.count"] != null)
                        {
                            parsedInput.count = Convert.ToInt64(parsedJson["@odata.count"]);
                        }

                        // ToJsonResult turns the possibly narrowed response into the action's JSON
                        // result.
                        res = parsedInput.ToJsonResult();
                    }
                    else
                    {
                        // The whole upstream response is serialized into the error message, so the
                        // caller sees the upstream status and content inside the 500 body.
                        string errorMessage = odataResponse.Serialize();
                        res = InternalServerErrorResponse(errorMessage);
                    }
                }

            }
            catch (Exception ex)
            {
                // Any exception in the steps above, including JSON parse errors and database
                // failures, ends here as a 500 carrying the exception details.
                res = InternalServerErrorResponse(ex.GetExceptionDetails());
            }

            return res;
        }

        /// <summary>
        /// Returns special operating hours. Unlike the regular hours, the filter uses the company's
        /// branch ids directly, without checking which branches have local rows.
        /// </summary>
        [HttpGet]
        public JsonResult FfbranchSpecialOperatingHours()
        {
            JsonResult res;
            try
            {
                AccessToken decryptedAccessToken = GetDecryptedAccessToken();
                if (decryptedAccessToken.IsNullOrEmpty())
                {
                    res = NotAllowedResponse();
                }
                else
                {
                    IRestResponse odataResponse = Utility.QueryOdata(
                        Request,
                        "FfbranchSpecialOperatingHours"
                        );

                    if (odataResponse.StatusCode == HttpStatusCode.OK)
                    {
                        ODataResponse<FfbranchSpecialOperatingHours> parsedInput = JsonConvert.DeserializeObject<ODataResponse<FfbranchSpecialOperatingHours>>(odataResponse.Content);

                        List<long> parsedContentIdList = parsedInput.value.Select(s => s.BranchId).ToList();

                        // The branches of the token's company are selected with no IsDeleted
                        // condition, so deleted branches still count as accessible here.
                        List<long> thisUserBranchId = _retailCamControlPanelContext.Ffbranches.Where(w => w.CompanyId == decryptedAccessToken.CompanyID)
                            .Select(s => s.Id).ToList();

                        if (decryptedAccessToken.Role != "superadmin")
                        {
                            // A row is kept when its BranchId belongs to the company; with company
                            // branches {3, 7}, upstream rows for branches 3 and 9 leave only the
                            // branch-3 rows.
                            List<FfbranchSpecialOperatingHours> parsedContent = parsedInput.value.Where(w => thisUserBranchId.Contains(w.BranchId)).ToList();
                            parsedInput.value = parsedContent;
                        }

                        JObject parsedJson = JObject.Parse(odataResponse.Content);

                        if (parsedJson["@odata.count"] != null)
                        {
                            parsedInput.count = Convert.ToInt64(parsedJson["@odata.count"]);
                        }

                        res = parsedInput.ToJsonResult();
                    }
                    else
                    {
                        string errorMessage = odataResponse.Serialize();
                        res = InternalServerErrorResponse(errorMessage);
                    }
                }

            }
            catch (Exception ex)
            {
                res = InternalServerErrorResponse(ex.GetExceptionDetails());
            }

            return res;
        }

        /// <summary>
        /// Returns user-to-site-group links; a caller who is not a superadmin sees only links whose
        /// site group is linked to the caller's own user id in the local database.
        /// </summary>
        [HttpGet]
        public JsonResult UserSiteGroupLinks()
        {
            JsonResult res;
            try
            {
                AccessToken decryptedAccessToken = GetDecryptedAccessToken();

                if (decryptedAccessToken.IsNullOrEmpty())
                {
                    res = NotAllowedResponse();
                }
                else
                {
                    IRestResponse odataResponse = Utility.QueryOdata(
                        Request,
                        "UserSiteGroupLinks"
                        );

                    if (odataResponse.StatusCode == HttpStatusCode.OK)
                    {
                        ODataResponse<UserSiteGroupLinks> parsedInput = JsonConvert.DeserializeObject<ODataResponse<UserSiteGroupLinks>>(odataResponse.Content);

                        List<long> parsedContentIdList = parsedInput.value.Select(s => s.SiteGroupId).ToList();

                        // The accessible set comes from the token's UserID rather than its
                        // company, so two users of one company can see different links.
                        List<long> accessibleIdList = _retailCamControlPanelContext.UserSiteGroupLinks.Where(w => w.UserId == decryptedAccessToken.UserID)
                            .Select(s => s.SiteGroupId).ToList();

                        if (decryptedAccessToken.Role != "superadmin")
                        {
                            // Matching is by SiteGroupId alone, so every upstream link row for an
                            // accessible site group is kept, whichever user it names; if the
                            // caller is linked to group 5, links of other users to group 5 remain.
                            List<UserSiteGroupLinks> parsedContent = parsedInput.value.Where(w => accessibleIdList.Contains(w.SiteGroupId)).ToList();
                            parsedInput.value = parsedContent;
                        }

                        JObject parsedJson = JObject.Parse(odataResponse.Content);

                        if (parsedJson["@odata.count"] != null)
                        {
                            parsedInput.count = Convert.ToInt64(parsedJson["@odata.count"]);
                        }

                        res = parsedInput.ToJsonResult();
                    }
                    else
                    {
                        string errorMessage = odataResponse.Serialize();
                        res = InternalServerErrorResponse(errorMessage);
                    }
                }
            }
            catch (Exception ex)
            {
                res = InternalServerErrorResponse(ex.GetExceptionDetails());
            }

            return res;
        }

        /// <summary>
        /// Returns MAC exclusions, filtered the same way as operating hours: by company branches
        /// that also have exclusion rows in the local database.
        /// </summary>
        [HttpGet]
        public JsonResult MacExclusions()
        {
            JsonResult res;
            try
            {
                AccessToken decryptedAccessToken = GetDecryptedAccessToken();
                if (decryptedAccessToken.IsNullOrEmpty())
                {
                    res = NotAllowedResponse();
                }
                else
                {
                    IRestResponse odataResponse = Utility.QueryOdata(
                        Request,
                        "MacExclusions"
                        );

                    if (odataResponse.StatusCode == HttpStatusCode.OK)
                    {
                        ODataResponse<MacExclusions> parsedInput = JsonConvert.DeserializeObject<ODataResponse<MacExclusions>>(odataResponse.Content);

                        List<long> parsedContentIdList = parsedInput.value.Select(s => s.BranchId).ToList();

                        List<long> thisUserBranchId = _retailCamControlPanelContext.Ffbranches.Where(w => w.CompanyId == decryptedAccessToken.CompanyID).Select(s => s.Id).ToList();
                        // Branch ids repeat once per local exclusion row; duplicates do not affect
                        // the Contains test below.
                        List<long> accessibleIdList = _retailCamControlPanelContext.MacExclusions.Where(w => thisUserBranchId.Contains(w.BranchId))
                            .Select(s => s.BranchId).ToList();

                        if (decryptedAccessToken.Role != "superadmin")
                        {
                            List<MacExclusions> parsedContent = parsedInput.value.Where(w => accessibleIdList.Contains(w.BranchId)).ToList();
                            parsedInput.value = parsedContent;
                        }

                        JObject parsedJson = JObject.Parse(odataResponse.Content);

                        if (parsedJson["@odata.count"] != null)
                        {
                            parsedInput.count = Convert.ToInt64(parsedJson["@odata.count"]);
                        }

                        res = parsedInput.ToJsonResult();
                    }
                    else
                    {
                        string errorMessage = odataResponse.Serialize();
                        res = InternalServerErrorResponse(errorMessage);
                    }
                }

            }
            catch (Exception ex)
            {
                res = InternalServerErrorResponse(ex.GetExceptionDetails());
            }

            return res;
        }

        /// <summary>
        /// Returns device profile details; a caller who is not a superadmin sees only rows whose
        /// ServerGuid equals the token's ServerGUID.
        /// </summary>
        [HttpGet]
        public JsonResult DeviceProfileDetails()
        {
            JsonResult res;
            try
            {
                AccessToken decryptedAccessToken = GetDecryptedAccessToken();
                if (decryptedAccessToken.IsNullOrEmpty())
                {
                    res = NotAllowedResponse();
                }
                else
                {
                    IRestResponse odataResponse = Utility.QueryOdata(
                        Request,
                        "DeviceProfileDetails"
                        );

                    if (odataResponse.StatusCode == HttpStatusCode.OK)
                    {
                        ODataResponse<DeviceProfileDetails> parsedInput = JsonConvert.DeserializeObject<ODataResponse<DeviceProfileDetails>>(odataResponse.Content);

                        List<string> parsedContentIdList = parsedInput.value.Select(s => s.DeviceSerial).ToList();

                        if (decryptedAccessToken.Role != "superadmin")
                        {
                            // The ServerGuid comparison uses == on the two values, so for strings
                            // the match is exact and case-sensitive.
                            List<DeviceProfileDetails> parsedContent = parsedInput.value.Where(w => w.ServerGuid == decryptedAccessToken.ServerGUID && parsedContentIdList.Contains(w.DeviceSerial)).ToList();
                            parsedInput.value = parsedContent;
                        }

                        JObject parsedJson = JObject.Parse(odataResponse.Content);

                        if (parsedJson["@odata.count"] != null)
                        {
                            parsedInput.count = Convert.ToInt64(parsedJson["@odata.count"]);
                        }

                        res = parsedInput.ToJsonResult();
                    }
                    else
                    {
                        string errorMessage = odataResponse.Serialize();
                        res = InternalServerErrorResponse(errorMessage);
                    }
                }

            }
            catch (Exception ex)
            {
                res = InternalServerErrorResponse(ex.GetExceptionDetails());
            }

            return res;
        }

        /// <summary>
        /// Returns corridors; a caller who is not a superadmin sees only corridors on branches of
        /// the token's company that are not deleted and that have corridor rows in the local
        /// database.
        /// </summary>
        [HttpGet]
        public JsonResult Ffcorridors()
        {
            JsonResult res;
            try
            {
                AccessToken decryptedAccessToken = GetDecryptedAccessToken();
                if (decryptedAccessToken.IsNullOrEmpty())
                {
                    res = NotAllowedResponse();
                }
                else
                {
                    IRestResponse odataResponse = Utility.QueryOdata(
                        Request,
                        "Ffcorridors"
                        );

                    if (odataResponse.StatusCode == HttpStatusCode.OK)
                    {
                        // This list is read before the body is deserialized; unlike the other
                        // company lookups here, branches with IsDeleted set are left out.
                        List<long> accessibleBranchIdList = _retailCamControlPanelContext.Ffbranches
                            .Where(w => w.CompanyId == decryptedAccessToken.CompanyID && w.IsDeleted == false).Select(s => s.Id).ToList();

                        ODataResponse<Ffcorridors> parsedInput = JsonConvert.DeserializeObject<ODataResponse<Ffcorridors>>(odataResponse.Content);
                        List<long> parsedContentIdList = parsedInput.value.Select(s => s.BranchId).ToList();
                        // Corridors on a deleted branch fall out because their BranchId is absent
                        // from accessibleBranchIdList; with non-deleted branches {4} and deleted
                        // {8}, upstream corridors on branches 4 and 8 leave only branch 4's.
                        List<long> accessibleIdList = _retailCamControlPanelContext.Ffcorridors.Where(w => accessibleBranchIdList.Contains(w.BranchId))
                            .Select(s => s.BranchId).ToList();
                        if (decryptedAccessToken.Role != "superadmin")
                        {
                            List<Ffcorridors> parsedContent = parsedInput.value.Where(w => accessibleIdList.Contains(w.BranchId)).ToList();
                            parsedInput.value = parsedContent;
                        }

                        JObject parsedJson = JObject.Parse(odataResponse.Content);

                        if (parsedJson["@odata.count"] != null)
                        {
                            parsedInput.count = Convert.ToInt64(parsedJson["@odata.count"]);
                        }

                        res = parsedInput.ToJsonResult();
                    }
                    else
                    {
                        string errorMessage = odataResponse.Serialize();
                        res = InternalServerErrorResponse(errorMessage);
                    }
                }

            }
            catch (Exception ex)
            {
                res = InternalServerErrorResponse(ex.GetExceptionDetails());
            }

            // As in the other actions, res is the only exit point, whether the result is a
            // rejection, an error or data.
            return res;
        }
    }
}
