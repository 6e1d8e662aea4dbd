/*
 * Serves read-only OData endpoints for ESL templates, ESL tags, site and device views and camera
 * linkage, by passing the incoming request on to an upstream OData service and trimming what comes
 * back. Each action follows the same pipeline. It decrypts the caller's access token and rejects
 * an empty one, calls Utility.QueryOdata with the action's own name, and deserializes a 200 body
 * into ODataResponse<T>. For callers whose role is not "superadmin" it then drops rows outside
 * their company, copies "@odata.count" from the raw body, and returns JSON. Any other status or
 * any thrown exception becomes an internal-server-error JSON result.
 */
using System;
using System.Linq;
using System.Net;
using Microsoft.AspNetCore.Authorization;
using DataManagerAPI.Helpers;
using DataManagerAPI.Databases.RetailCamControlPanel;
using DataManagerAPI.ViewModels;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;
using DataManagerAPI.Service;

namespace DataManagerAPI.Controllers
{
    public partial class OdataController : ControllerBase
    {
        /// <summary>
        /// Returns ESL templates visible to the caller: those owned by the token's company plus
        /// templates with no company code, which count as shared.
        /// </summary>
        [HttpGet]
        public JsonResult Esltemplates()
        {
            try
            {
                // The token is checked before any upstream call, so an empty token never reaches
                // QueryOdata and yields the not-allowed response instead.
                var accessToken = GetDecryptedAccessToken();

                if (accessToken.IsNullOrEmpty())
                {
                    return NotAllowedResponse();
                }

                // The entity name comes from nameof, so renaming this action changes the string
                // handed to QueryOdata.
                IRestResponse response = Utility.QueryOdata(Request, nameof(Esltemplates));

                if (response.StatusCode == HttpStatusCode.OK)
                {
                    var result = JsonConvert.DeserializeObject<ODataResponse<Esltemplates>>(response.Content);

                    // The allowed ids are read from the local database and materialised with
                    // ToList, so the filter below runs in memory. The query runs for superadmins
                    // too, even though their result is never trimmed. Example: templates with
                    // codes equal to the token's code, another company's code, and null keep only
                    // the first and the last.
                    var accessibleIdList = _retailCamControlPanelContext.Esltemplates
                        .Where(w => w.CompanyCode == accessToken.CompanyCode || w.CompanyCode == null)
                        .Select(s => s.Id).ToList();  

                    // The role comparison is exact and case-sensitive, so only the literal
                    // "superadmin" bypasses the company filter.
                    if (accessToken.Role != "superadmin")
                    {
                        var companyFilter = result.value.Where(w => accessibleIdList.Contains(w.Id)).ToList();
                        result.value = companyFilter;
                    }

                    // The body is parsed a second time as a JObject because the count sits under
                    // the "@odata.count" key. The count is taken from the upstream body, not from
                    // the filtered list, so it can exceed the number of rows returned. If the key
                    // is absent, count keeps whatever the deserializer set.
                    var resultContent = JObject.Parse(response.Content);
                    if ((object)resultContent["@odata.count"] != null)
                    {
                        result.count = Convert.ToInt64((object)resultContent["@odata.count"]);
                    }

                    return result.ToJsonResult();
                }

                // A non-200 upstream reply is serialized whole and returned as the error payload,
                // so the caller sees the upstream status and content.
                var responseContent = response.Serialize();
                return InternalServerErrorResponse(responseContent);

            }
            catch (Exception exception)
            {
                // Exceptions thrown anywhere in the block, such as malformed JSON from
                // deserialization or JObject.Parse, are turned into an error result rather than
                // propagating.
                return InternalServerErrorResponse(exception.GetExceptionDetails());
            }
        }

        /// <summary>
        /// Returns ESL tags whose branch belongs to the caller's company. The company link comes
        /// through the branch table, not from a field on the tag.
        /// </summary>
        [HttpGet]
        public JsonResult EslTags()
        {
            try
            {
                var accessToken = GetDecryptedAccessToken();

                if (accessToken.IsNullOrEmpty())
                {
                    return NotAllowedResponse();
                }

                IRestResponse response = Utility.QueryOdata(Request, nameof(EslTags));

                if (response.StatusCode == HttpStatusCode.OK)
                {
                    var result = JsonConvert.DeserializeObject<ODataResponse<EslTags>>(response.Content);

                    // The branch ids are collected by matching Ffbranches.CompanyId against the
                    // token's CompanyID, which is a different key from the CompanyCode used for
                    // templates.
                    var accessibleIdList = _retailCamControlPanelContext.Ffbranches
                        .Where(w => w.CompanyId == accessToken.CompanyID)
                        .Select(s => s.Id).ToList();

                    if (accessToken.Role != "superadmin")
                    {
                        // A tag with a null BranchId is dropped for non-superadmins because it
                        // cannot be tied to any branch. A tag whose branch is in another company
                        // is dropped as well.
                        var companyFilter = result.value.Where(w => w.BranchId.HasValue && accessibleIdList.Contains(w.BranchId.Value)).ToList();
                        result.value = companyFilter;
                    }

                    var resultContent = JObject.Parse(response.Content);
                    if ((object)resultContent["@odata.count"] != null)
                    {
                        result.count = Convert.ToInt64((object)resultContent["@odata.count"]);
                    }

                    return result.ToJsonResult();
                }

                var responseContent = response.Serialize();
                return InternalServerErrorResponse(responseContent);

            }
            catch (Exception exception)
            {
                return InternalServerErrorResponse(exception.GetExceptionDetails());
            }
        }

        /// <summary>
        /// Unlike the ESL actions, the site and threshold views carry CompanyId on each row, so the
        /// filter compares rows directly with the token and needs no database lookup.
        /// </summary>
        [HttpGet]
        public JsonResult SiteDailyDataView()
        {
            try
            {
                var accessToken = GetDecryptedAccessToken();

                if (accessToken.IsNullOrEmpty())
                {
                    return NotAllowedResponse();
                }

                IRestResponse response = Utility.QueryOdata(Request, nameof(SiteDailyDataView));

                if (response.StatusCode == HttpStatusCode.OK)
                {
                    var result = JsonConvert.DeserializeObject<ODataResponse<SiteDailyDataView>>(response.Content);

                    if (accessToken.Role != "superadmin")
                    {
                        var companyFilter = result.value.Where(w => w.CompanyId == accessToken.CompanyID).ToList();
                        result.value = companyFilter;
                    }

                    var resultContent = JObject.Parse(response.Content);
                    if ((object)resultContent["@odata.count"] != null)
                    {
                        result.count = Convert.ToInt64((object)resultContent["@odata.count"]);
                    }

                    return result.ToJsonResult();
                }

                var responseContent = response.Serialize();
                return InternalServerErrorResponse(responseContent);

            }
            catch (Exception exception)
            {
                return InternalServerErrorResponse(exception.GetExceptionDetails());
            }
        }

        /// <summary>
        /// Same flow as SiteDailyDataView, applied to the threshold configuration entity set.
        /// </summary>
        [HttpGet]
        public JsonResult ThresholdConfigurationView()
        {
            try
            {
                var accessToken = GetDecryptedAccessToken();

                if (accessToken.IsNullOrEmpty())
                {
                    return NotAllowedResponse();
                }

                IRestResponse response = Utility.QueryOdata(Request, nameof(ThresholdConfigurationView));

                if (response.StatusCode == HttpStatusCode.OK)
                {
                    var result = JsonConvert.DeserializeObject<ODataResponse<ThresholdConfigurationView>>(response.Content);

                    if (accessToken.Role != "superadmin")
                    {
                        var companyFilter = result.value.Where(w => w.CompanyId == accessToken.CompanyID).ToList();
                        result.value = companyFilter;
                    }

                    var resultContent = JObject.Parse(response.Content);
                    if ((object)resultContent["@odata.count"] != null)
                    {
                        result.count = Convert.ToInt64((object)resultContent["@odata.count"]);
                    }

                    return result.ToJsonResult();
                }

                var responseContent = response.Serialize();
                return InternalServerErrorResponse(responseContent);

            }
            catch (Exception exception)
            {
                return InternalServerErrorResponse(exception.GetExceptionDetails());
            }
        }

        /// <summary>
        /// Same flow as SiteDailyDataView, applied to the hourly site data entity set.
        /// </summary>
        [HttpGet]
        public JsonResult SiteHourlyDataView()
        {
            try
            {
                var accessToken = GetDecryptedAccessToken();

                if (accessToken.IsNullOrEmpty())
                {
                    return NotAllowedResponse();
                }

                IRestResponse response = Utility.QueryOdata(Request, nameof(SiteHourlyDataView));

                if (response.StatusCode == HttpStatusCode.OK)
                {
                    var result = JsonConvert.DeserializeObject<ODataResponse<SiteHourlyDataView>>(response.Content);

                    if (accessToken.Role != "superadmin")
                    {
                        var companyFilter = result.value.Where(w => w.CompanyId == accessToken.CompanyID).ToList();
                        result.value = companyFilter;
                    }

                    var resultContent = JObject.Parse(response.Content);
                    if ((object)resultContent["@odata.count"] != null)
                    {
                        result.count = Convert.ToInt64((object)resultContent["@odata.count"]);
                    }

                    return result.ToJsonResult();
                }

                var responseContent = response.Serialize();
                return InternalServerErrorResponse(responseContent);

            }
            catch (Exception exception)
            {
                return InternalServerErrorResponse(exception.GetExceptionDetails());
            }
        }

        /// <summary>
        /// Returns branch rows either as a filtered OData page or, when the forwarded URI carries
        /// "&amp;export=true", as a model built by the export service.
        /// </summary>
        [HttpGet]
        public JsonResult AllServerBranchView()
        {
            try
            {
                var accessToken = GetDecryptedAccessToken();

                if (accessToken.IsNullOrEmpty())
                {
                    return NotAllowedResponse();
                }

                IRestResponse response = Utility.QueryOdata(Request, nameof(AllServerBranchView));
                // isExportData is true when the response URI lacks "&export=true". That is the
                // ordinary page path, and the other branch goes to the export service. The check
                // is a plain substring match, so the flag is recognised only when it follows
                // another query parameter.
                var isExportData = !response.ResponseUri.OriginalString.Contains("&export=true");

                if (response.StatusCode == HttpStatusCode.OK)
                {
                    var result = JsonConvert.DeserializeObject<ODataResponse<AllServerBranchView>>(response.Content);
                    if (isExportData)
                    {
                        if (accessToken.Role != "superadmin")
                        {
                            var companyFilter = result.value.Where(w => w.CompanyId == accessToken.CompanyID).ToList();
                            result.value = companyFilter;
                        }
                        else if (accessToken.Role == "superadmin" && accessToken.IsParentCompanyLogin && accessToken.CompanyCode != accessToken.ParentCompanyCode)
                        {
                            // This branch only applies to superadmins who logged in through a
                            // parent company while acting under a different company code. They are
                            // narrowed to rows matching both the token's ServerGUID and CompanyID.
                            // Superadmins who do not meet all three conditions get every row.
                            var companyFilter = result.value.Where(w => w.ServerGuid == accessToken.ServerGUID && w.CompanyId == accessToken.CompanyID).ToList();
                            result.value = companyFilter;
                        }
                        // The count is copied after filtering, so it still reflects the upstream
                        // total rather than the trimmed list.
                        var resultContent = JObject.Parse(response.Content);
                        if ((object)resultContent["@odata.count"] != null)
                        {
                            result.count = Convert.ToInt64((object)resultContent["@odata.count"]);
                        }

                        return result.ToJsonResult();
                    }

                    // The export flag needs both the superadmin role and one fixed user name; any
                    // other superadmin is passed to the service as false.
                    var isSuperadmin = (accessToken.Role == "superadmin") && (accessToken.UserName == "exampleowner");
                    // On this path the controller applies no company filter itself and hands the
                    // whole deserialized page to GetDataList with the label "Site" and the token's
                    // company name.
                    var model = exportDataToExcelService.GetDataList("Site", accessToken.CompanyName, result, isSuperadmin);
                    return model.ToJsonResult();
                }

                var responseContent = response.Serialize();
                return InternalServerErrorResponse(responseContent);

            }
            catch (Exception exception)
            {
                return InternalServerErrorResponse(exception.GetExceptionDetails());
            }
        }


        /// <summary>
        /// Device list with the same page and export split as AllServerBranchView. The page path
        /// applies only the ordinary CompanyId filter, with no parent-company case.
        /// </summary>
        [HttpGet]
        public JsonResult DeviceListView()
        {
            try
            {
                var accessToken = GetDecryptedAccessToken();

                if (accessToken.IsNullOrEmpty())
                {
                    return NotAllowedResponse();
                }

                IRestResponse response = Utility.QueryOdata(Request, nameof(DeviceListView));
                var isExportData = !response.ResponseUri.OriginalString.Contains("&export=true");

                if (response.StatusCode == HttpStatusCode.OK)
                {
                    var result = JsonConvert.DeserializeObject<ODataResponse<DeviceListView>>(response.Content);
                    if (isExportData)
                    {
                        if (accessToken.Role != "superadmin")
                        {
                            var companyFilter = result.value.Where(w => w.CompanyId == accessToken.CompanyID).ToList();
                            result.value = companyFilter;
                        }
                        var resultContent = JObject.Parse(response.Content);
                        if ((object)resultContent["@odata.count"] != null)
                        {
                            result.count = Convert.ToInt64((object)resultContent["@odata.count"]);
                        }

                        return result.ToJsonResult();
                    }

                    // Same fixed-user rule as the branch export; the "Device" label selects the
                    // device layout in the export service.
                    var isSuperadmin = (accessToken.Role == "superadmin") && (accessToken.UserName == "exampleowner");
                    var model = exportDataToExcelService.GetDataList("Device", accessToken.CompanyName, result, isSuperadmin);
                    return model.ToJsonResult();
                }

                var responseContent = response.Serialize();
                return InternalServerErrorResponse(responseContent);

            }
            catch (Exception exception)
            {
                return InternalServerErrorResponse(exception.GetExceptionDetails());
            }
        }

        /// <summary>
        /// Behaves like DeviceListView against a different entity set. Its export also uses the
        /// "Device" label, so both device views produce the same kind of export model.
        /// </summary>
        [HttpGet]
        public JsonResult AllServerDeviceView()
        {
            try
            {
                var accessToken = GetDecryptedAccessToken();

                if (accessToken.IsNullOrEmpty())
                {
                    return NotAllowedResponse();
                }

                IRestResponse response = Utility.QueryOdata(Request, nameof(AllServerDeviceView));
                var isExportData = !response.ResponseUri.OriginalString.Contains("&export=true");

                if (response.StatusCode == HttpStatusCode.OK)
                {
                    var result = JsonConvert.DeserializeObject<ODataResponse<AllServerDeviceView>>(response.Content);
                    if (isExportData)
                    {
                        if (accessToken.Role != "superadmin")
                        {
                            var companyFilter = result.value.Where(w => w.CompanyId == accessToken.CompanyID).ToList();
                            result.value = companyFilter;
                        }
                        var resultContent = JObject.Parse(response.Content);
                        if ((object)resultContent["@odata.count"] != null)
                        {
                            result.count = Convert.ToInt64((object)resultContent["@odata.count"]);
                        }

                        return result.ToJsonResult();
                    }

                    var isSuperadmin = (accessToken.Role == "superadmin") && (accessToken.UserName == "exampleowner");
                    var model = exportDataToExcelService.GetDataList("Device", accessToken.CompanyName, result, isSuperadmin);
                    return model.ToJsonResult();
                }

                var responseContent = response.Serialize();
                return InternalServerErrorResponse(responseContent);

            }
            catch (Exception exception)
            {
                return InternalServerErrorResponse(exception.GetExceptionDetails());
            }
        }

        /// <summary>
        /// Returns camera-area linkage rows whose CompanyId matches a company found locally under
        /// the token's CompanyCode.
        /// </summary>
        [HttpGet]
        public JsonResult AreaCameraLinkageView()
        {
            try
            {
                var accessToken = GetDecryptedAccessToken();

                if (accessToken.IsNullOrEmpty())
                {
                    return NotAllowedResponse();
                }

                IRestResponse response = Utility.QueryOdata(Request, nameof(AreaCameraLinkageView));

                if (response.StatusCode == HttpStatusCode.OK)
                {
                    var result = JsonConvert.DeserializeObject<ODataResponse<AreaCameraLinkageView>>(response.Content);

                    // The allowed list holds CompanyId values from local linkage rows with the
                    // caller's CompanyCode, and can contain the same id many times. If the local
                    // view has no row for that code, the list is empty and a non-superadmin
                    // receives no rows.
                    var accessibleIdList = _retailCamControlPanelContext.AreaCameraLinkageView
                        .Where(w => w.CompanyCode == accessToken.CompanyCode)
                        .Select(s => s.CompanyId).ToList();                  

                    if (accessToken.Role != "superadmin")
                    {
                        // The membership test is a linear List.Contains per upstream row. For
                        // example, 40 rows against a list of 10 ids cost up to 400 comparisons.
                        var companyFilter = result.value.Where(w => accessibleIdList.Contains(w.CompanyId)).ToList();
                        result.value = companyFilter;
                    }

                    var resultContent = JObject.Parse(response.Content);
                    if ((object)resultContent["@odata.count"] != null)
                    {
                        result.count = Convert.ToInt64((object)resultContent["@odata.count"]);
                    }

                    return result.ToJsonResult();
                }

                var responseContent = response.Serialize();
                return InternalServerErrorResponse(responseContent);
            }
            catch (Exception exception)
            {
                return InternalServerErrorResponse(exception.GetExceptionDetails());
            }
        }

    }
}
