/*
 * Forwards the caller's OData query to an upstream OData service, one entity set per GET action,
 * and narrows the returned rows to what the caller's access token may see. Each action first
 * decodes the token, rejects an empty one, and passes the incoming Request to Utility.QueryOdata.
 * A 200 reply is deserialized into ODataResponse<T>. When Role is not exactly "superadmin", value
 * is filtered against ids read from _retailCamControlPanelContext or against token fields, and
 * count is rewritten to match. A non-200 reply or any thrown exception becomes an
 * internal-server-error JSON result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using DataManagerAPI.Databases.RetailCamControlPanel;
using DataManagerAPI.Helpers;
using DataManagerAPI.ViewModels;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;

namespace DataManagerAPI.Controllers
{
    public partial class OdataController : ControllerBase
    {
        /// <summary>
        /// Returns daily branch summary rows. A restricted caller keeps only rows whose BranchId is
        /// a branch of the token's CompanyID. The try block covers token decoding, the upstream
        /// call and the database query, so a failure in any of them becomes a 500 result instead of
        /// an unhandled exception.
        /// </summary>
        [HttpGet]
        public JsonResult FFBranchSummaryDailyReports()
        {
            JsonResult jsonResult;

            try
            {
                AccessToken decryptedAccessToken = GetDecryptedAccessToken();

                // An empty token stops the action here, before any upstream or database call is
                // made.
                if (decryptedAccessToken.IsNullOrEmpty())
                {
                    jsonResult = NotAllowedResponse();
                }
                else
                {
                    // Request is passed through so the caller's own OData options, such as filter,
                    // paging and count, shape the upstream query. Only the entity set name is
                    // fixed here.
                    IRestResponse response = Utility.QueryOdata(Request, "FfbranchSummaryDailyReports");

                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        var result = JsonConvert.DeserializeObject<ODataResponse<FfbranchSummaryDailyReports>>(response.Content);

                        // Branch ids come from the local database, not from the upstream reply, so
                        // access follows the Ffbranches table. A company with no branches yields
                        // an empty list, and a restricted caller then gets no rows.
                        List<long> accessibleIdList = _retailCamControlPanelContext.Ffbranches
                            .Where(w => w.CompanyId == decryptedAccessToken.CompanyID)
                            .Select(s => s.Id)
                            .ToList();

                        // The comparison is exact and case-sensitive, so a null role or a
                        // differently cased role is treated as restricted.
                        if (decryptedAccessToken.Role != "superadmin")
                        {
                            var filteredList = result.value
                            .Where(w => accessibleIdList.Contains(w.BranchId))
                            .ToList();

                            // Replacing value leaves every other field of the deserialized
                            // response as the upstream sent it; count is handled below.
                            result.value = filteredList;
                        }

                        // The upstream JSON is parsed a second time only to read the raw
                        // @odata.count annotation.
                        JObject jObject = JObject.Parse(response.Content);

                        // count is only set when the upstream reply carries @odata.count, so a
                        // response without the annotation keeps whatever deserialization produced.
                        if (jObject["@odata.count"] != null)
                        {
                            // A superadmin gets the upstream total, and everyone else gets the
                            // size of the filtered page. For example, an upstream count of 250
                            // with a 50-row page, of which 12 rows belong to the caller's
                            // branches, gives count 12.
                            result.count = decryptedAccessToken.Role == "superadmin"
                                ? Convert.ToInt64(jObject["@odata.count"])
                                : result.value.Count();
                        }

                        jsonResult = result.ToJsonResult();
                    }
                    else
                    {
                        // Any status other than 200, including other 2xx codes, is reported as an
                        // internal server error that carries the serialized upstream response.
                        string responseMessage = response.Serialize();
                        jsonResult = InternalServerErrorResponse(responseMessage);
                    }
                }
            }
            catch (Exception e)
            {
                jsonResult = InternalServerErrorResponse(e.GetExceptionDetails());
            }

            return jsonResult;
        }

        /// <summary>
        /// Returns user-to-branch access rows. A restricted caller sees the rows of every branch
        /// their own UserID has an access row for, which also keeps rows of other users on those
        /// branches.
        /// </summary>
        [HttpGet]
        public JsonResult FFUserAccesses()
        {
            JsonResult jsonResult;

            try
            {
                AccessToken decryptedAccessToken = GetDecryptedAccessToken();

                if (decryptedAccessToken.IsNullOrEmpty())
                {
                    jsonResult = NotAllowedResponse();
                }
                else
                {
                    IRestResponse response = Utility.QueryOdata(Request, "FfuserAccesses");

                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        var result = JsonConvert.DeserializeObject<ODataResponse<FfuserAccesses>>(response.Content);

                        // The list is built from the caller's own local access rows. A user with
                        // none gets an empty list, so every upstream row is dropped.
                        List<long> accessibleIdList = _retailCamControlPanelContext.FfuserAccesses
                            .Where(w => w.UserId == decryptedAccessToken.UserID)
                            .Select(s => s.BranchId)
                            .ToList();

                        if (decryptedAccessToken.Role != "superadmin")
                        {
                            var filteredList = result.value
                            .Where(w => accessibleIdList.Contains(w.BranchId))
                            .ToList();

                            result.value = filteredList;
                        }

                        JObject jObject = JObject.Parse(response.Content);

                        if (jObject["@odata.count"] != null)
                        {
                            // The same count rule applies as for branch summaries: for a
                            // restricted caller it counts only the rows left on this page after
                            // filtering.
                            result.count = decryptedAccessToken.Role == "superadmin"
                                ? Convert.ToInt64(jObject["@odata.count"])
                                : result.value.Count();
                        }

                        jsonResult = result.ToJsonResult();
                    }
                    else
                    {
                        string responseMessage = response.Serialize();
                        jsonResult = InternalServerErrorResponse(responseMessage);
                    }
                }
            }
            catch (Exception e)
            {
                jsonResult = InternalServerErrorResponse(e.GetExceptionDetails());
            }

            return jsonResult;
        }

        /// <summary>
        /// Returns metric definitions without a database lookup, because each upstream row carries
        /// its own CompanyId and ServerGuid, and these are checked against the token directly.
        /// </summary>
        [HttpGet]
        public JsonResult MetricDefinitions()
        {
            JsonResult jsonResult;

            try
            {
                AccessToken decryptedAccessToken = GetDecryptedAccessToken();

                if (decryptedAccessToken.IsNullOrEmpty())
                {
                    jsonResult = NotAllowedResponse();
                }
                else
                {
                    IRestResponse response = Utility.QueryOdata(Request, "MetricDefinitions");

                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        var result = JsonConvert.DeserializeObject<ODataResponse<MetricDefinitions>>(response.Content);

                        if (decryptedAccessToken.Role != "superadmin")
                        {
                            // Both GUID strings are lowercased, so GUIDs that differ only in
                            // letter case still match. A row stays only when both the company and
                            // the server match.
                            var filteredList = result.value
                            .Where(w => w.CompanyId == decryptedAccessToken.CompanyID &&
                            w.ServerGuid.ToString().ToLower() == decryptedAccessToken.ServerGUID.ToLower())
                            .ToList();

                            result.value = filteredList;
                        }

                        JObject jObject = JObject.Parse(response.Content);

                        if (jObject["@odata.count"] != null)
                        {
                            result.count = decryptedAccessToken.Role == "superadmin"
                                ? Convert.ToInt64(jObject["@odata.count"])
                                : result.value.Count();
                        }

                        jsonResult = result.ToJsonResult();
                    }
                    else
                    {
                        string responseMessage = response.Serialize();
                        jsonResult = InternalServerErrorResponse(responseMessage);
                    }
                }
            }
            catch (Exception e)
            {
                jsonResult = InternalServerErrorResponse(e.GetExceptionDetails());
            }

            return jsonResult;
        }

        /// <summary>
        /// Returns threshold configurations, restricted through their parent metric definition. The
        /// database supplies the ids of definitions owned by the caller's company and server, and a
        /// threshold is kept when its MetricDefinitionId is among them.
        /// </summary>
        [HttpGet]
        public JsonResult MetricThresholdConfigurations()
        {
            JsonResult jsonResult;

            try
            {
                AccessToken decryptedAccessToken = GetDecryptedAccessToken();

                if (decryptedAccessToken.IsNullOrEmpty())
                {
                    jsonResult = NotAllowedResponse();
                }
                else
                {
                    IRestResponse response = Utility.QueryOdata(Request, "MetricThresholdConfigurations");

                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        var result = JsonConvert.DeserializeObject<ODataResponse<MetricThresholdConfigurations>>(response.Content);

                        // This applies the same company-and-server test as MetricDefinitions, but
                        // against the local table rather than the upstream rows. A threshold whose
                        // definition is not in the local MetricDefinitions table is therefore
                        // dropped for a restricted caller.
                        List<long> accessibleIdList = _retailCamControlPanelContext.MetricDefinitions
                            .Where(w => w.CompanyId == decryptedAccessToken.CompanyID &&
                            w.ServerGuid.ToString().ToLower() == decryptedAccessToken.ServerGUID.ToLower())
                            .Select(s => s.Id).ToList();

                        if (decryptedAccessToken.Role != "superadmin")
                        {
                            var filteredList = result.value
                            .Where(w => accessibleIdList.Contains(w.MetricDefinitionId))
                            .ToList();

                            result.value = filteredList;
                        }

                        JObject jObject = JObject.Parse(response.Content);

                        if (jObject["@odata.count"] != null)
                        {
                            result.count = decryptedAccessToken.Role == "superadmin"
                                ? Convert.ToInt64(jObject["@odata.count"])
                                : result.value.Count();
                        }

                        jsonResult = result.ToJsonResult();
                    }
                    else
                    {
                        string responseMessage = response.Serialize();
                        jsonResult = InternalServerErrorResponse(responseMessage);
                    }
                }
            }
            catch (Exception e)
            {
                jsonResult = InternalServerErrorResponse(e.GetExceptionDetails());
            }

            return jsonResult;
        }

        /// <summary>
        /// Returns companies. A restricted caller keeps only the rows whose Id equals the token's
        /// CompanyID.
        /// </summary>
        [HttpGet]
        public JsonResult Companies()
        {
            JsonResult jsonResult;

            try
            {
                AccessToken decryptedAccessToken = GetDecryptedAccessToken();

                if (decryptedAccessToken.IsNullOrEmpty())
                {
                    jsonResult = NotAllowedResponse();
                }
                else
                {
                    IRestResponse response = Utility.QueryOdata(Request, "Companies");

                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        var result = JsonConvert.DeserializeObject<ODataResponse<Companies>>(response.Content);

                        if (decryptedAccessToken.Role != "superadmin")
                        {
                            var filteredList = result.value
                            .Where(w => w.Id == decryptedAccessToken.CompanyID)
                            .ToList();

                            result.value = filteredList;
                        }

                        JObject jObject = JObject.Parse(response.Content);

                        if (jObject["@odata.count"] != null)
                        {
                            // For a restricted caller this is the number of rows on this page
                            // whose Id equals CompanyID, whatever the upstream total was.
                            result.count = decryptedAccessToken.Role == "superadmin"
                                ? Convert.ToInt64(jObject["@odata.count"])
                                : result.value.Count();
                        }

                        jsonResult = result.ToJsonResult();
                    }
                    else
                    {
                        string responseMessage = response.Serialize();
                        jsonResult = InternalServerErrorResponse(responseMessage);
                    }
                }
            }
            catch (Exception e)
            {
                jsonResult = InternalServerErrorResponse(e.GetExceptionDetails());
            }

            return jsonResult;
        }

        /// <summary>
        /// Returns counter usage configurations through a three-step chain. First come the branches
        /// of the caller's company that are not deleted, then the serials of cameras on those
        /// branches, then the configuration serials found among those cameras.
        /// </summary>
        [HttpGet]
        public JsonResult CounterUsageConfigurations()
        {
            JsonResult jsonResult;

            try
            {
                AccessToken decryptedAccessToken = GetDecryptedAccessToken();

                if (decryptedAccessToken.IsNullOrEmpty())
                {
                    jsonResult = NotAllowedResponse();
                }
                else
                {
                    IRestResponse response = Utility.QueryOdata(Request, "CounterUsageConfigurations");

                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        // Unlike the branch summary action, this step excludes deleted branches,
                        // so counters on a deleted branch are missing from restricted results.
                        List<long> accessibleBranchIdList = _retailCamControlPanelContext.Ffbranches
                            .Where(w => w.CompanyId == decryptedAccessToken.CompanyID && w.IsDeleted == false)
                            .Select(s => s.Id)
                            .ToList();

                        // Each stage feeds the next as a Contains list, so an empty branch list
                        // empties the serial list and every later stage.
                        List<string> accessibleCounterSerialList = _retailCamControlPanelContext.Ffcameras
                            .Where(w => accessibleBranchIdList.Contains(w.BranchId))
                            .Select(s => s.Serial)
                            .ToList();

                        var result = JsonConvert.DeserializeObject<ODataResponse<CounterUsageConfigurations>>(response.Content);

                        // Only serials that also have a local configuration row are kept. An
                        // upstream row whose serial has no local configuration is dropped even
                        // when its camera is on an accessible branch. Duplicate serials in the
                        // list do not change which rows pass.
                        List<string> accessibleIdList = _retailCamControlPanelContext.CounterUsageConfigurations
                            .Where(w => accessibleCounterSerialList.Contains(w.CounterSerial))
                            .Select(s => s.CounterSerial)
                            .ToList();

                        if (decryptedAccessToken.Role != "superadmin")
                        {
                            var filteredList = result.value
                            .Where(w => accessibleIdList.Contains(w.CounterSerial))
                            .ToList();

                            result.value = filteredList;
                        }

                        JObject jObject = JObject.Parse(response.Content);

                        if (jObject["@odata.count"] != null)
                        {
                            result.count = decryptedAccessToken.Role == "superadmin"
                                ? Convert.ToInt64(jObject["@odata.count"])
                                : result.value.Count();
                        }

                        jsonResult = result.ToJsonResult();
                    }
                    else
                    {
                        string responseMessage = response.Serialize();
                        jsonResult = InternalServerErrorResponse(responseMessage);
                    }
                }
            }
            catch (Exception e)
            {
                jsonResult = InternalServerErrorResponse(e.GetExceptionDetails());
            }

            return jsonResult;
        }

        /// <summary>
        /// Returns company settings. A restricted caller keeps the rows whose CompanyId is listed
        /// in the local settings table for their own company.
        /// </summary>
        [HttpGet]
        public JsonResult CompanySettings()
        {
            JsonResult jsonResult;

            try
            {
                AccessToken decryptedAccessToken = GetDecryptedAccessToken();

                if (decryptedAccessToken.IsNullOrEmpty())
                {
                    jsonResult = NotAllowedResponse();
                }
                else
                {
                    IRestResponse response = Utility.QueryOdata(Request, "CompanySettings");

                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        var result = JsonConvert.DeserializeObject<ODataResponse<CompanySettings>>(response.Content);

                        // The selected CompanyId values can only equal the token's CompanyID, so
                        // the list is either empty or that one id repeated once per settings row.
                        // For example, CompanyID 7 with two local rows gives [7, 7], and upstream
                        // rows for company 7 are kept. With no local row the list is empty and all
                        // rows are dropped.
                        List<long> accessibleIdList = _retailCamControlPanelContext.CompanySettings
                            .Where(w => w.CompanyId == decryptedAccessToken.CompanyID)
                            .Select(s => s.CompanyId)
                            .ToList();

                        if (decryptedAccessToken.Role != "superadmin")
                        {
                            var filteredList = result.value
                            .Where(w => accessibleIdList.Contains(w.CompanyId))
                            .ToList();

                            result.value = filteredList;
                        }

                        JObject jObject = JObject.Parse(response.Content);

                        if (jObject["@odata.count"] != null)
                        {
                            result.count = decryptedAccessToken.Role == "superadmin"
                                ? Convert.ToInt64(jObject["@odata.count"])
                                : result.value.Count();
                        }

                        jsonResult = result.ToJsonResult();
                    }
                    else
                    {
                        string responseMessage = response.Serialize();
                        jsonResult = InternalServerErrorResponse(responseMessage);
                    }
                }
            }
            catch (Exception e)
            {
                // As in every action here, the exception details go into the 500 result body
                // instead of being rethrown.
                jsonResult = InternalServerErrorResponse(e.GetExceptionDetails());
            }

            return jsonResult;
        }
    }
}
