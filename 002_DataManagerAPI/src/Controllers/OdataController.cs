/*
 * Serves read-only GET endpoints that each forward the caller's OData query to an upstream source
 * for one entity set and narrow the rows to the caller's company. Every action runs the same
 * steps. It decodes the access token and rejects the call when the token is empty, then runs
 * Utility.QueryOdata with the entity-set name. A non-OK reply becomes a server error. Otherwise
 * the body is deserialized into ODataResponse<T>, rows outside the caller's company are dropped
 * unless the role is exactly "superadmin", and "@odata.count" is copied from the raw body into the
 * result. Any exception is returned as a server error instead of propagating.
 */
using System;
using System.Linq;
using System.Net;
using DataManagerAPI.Databases.RetailCamControlPanel;
using DataManagerAPI.Helpers;
using DataManagerAPI.Service;
using DataManagerAPI.ViewModels;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;

namespace DataManagerAPI.Controllers
{
    [ApiController]
    [Route("[controller]/[action]")]
    [AllowAnonymous]
    public partial class OdataController : ControllerBase
    {
        /// <summary>
        /// The database context is used to build the services below and, in several actions, to
        /// look up which ids the caller's company may see.
        /// </summary>
        private readonly RetailCamControlPanelContext _retailCamControlPanelContext;
        private readonly ExportDataToExcelService exportDataToExcelService;
        private readonly WorkspaceService workspaceService;
        private readonly AirflowService airflowService;

        public OdataController(RetailCamControlPanelContext retailCamControlPanelContext)
        {
            _retailCamControlPanelContext = retailCamControlPanelContext;
            // All three services are built over the same context instance the controller received,
            // so they share its tracked entities and lifetime.
            exportDataToExcelService = new ExportDataToExcelService(retailCamControlPanelContext);
            workspaceService = new WorkspaceService(retailCamControlPanelContext);
            airflowService = new AirflowService(retailCamControlPanelContext);
        }

        [HttpGet]
        public JsonResult FFBranches()
        {
            try
            {
                // The decoded token is the only source of caller identity here; this controller
                // reads its Role, CompanyID, CompanyCode and ServerGUID.
                var decryptedAccessToken = GetDecryptedAccessToken();

                // This check comes before any upstream call, so a request without a usable token
                // never reaches the OData source.
                if (decryptedAccessToken.IsNullOrEmpty())
                    return NotAllowedResponse();

                // The whole incoming Request is passed so its query options reach the upstream
                // entity set named by the second argument.
                var response = Utility.QueryOdata(Request, "Ffbranches");

                // Any status other than 200, including other 2xx codes, is reported as a server
                // error whose body is the serialized upstream response.
                if (response.StatusCode != HttpStatusCode.OK)
                {
                    var err = response.Serialize();
                    return InternalServerErrorResponse(err);
                }

                // Deserializing throws on malformed content, and the catch below turns that into a
                // server error.
                var data = JsonConvert.DeserializeObject<ODataResponse<Ffbranches>>(response.Content);

                var resultIDList = data.value.Select(s => s.Id).ToList();
                // The allowed ids come from the local database, not from the upstream reply: every
                // branch whose CompanyId equals the token's CompanyID.
                var accessibleIdList = _retailCamControlPanelContext.Ffbranches.Where(w => w.CompanyId == decryptedAccessToken.CompanyID)
                    .Select(s => s.Id).ToList();
                // The role comparison is exact and case-sensitive, so only the literal
                // "superadmin" skips filtering. Example: with CompanyID 5, upstream ids 1, 2 and
                // 3, and local company-5 branches 2 and 3, value ends up holding ids 2 and 3.
                if (decryptedAccessToken.Role != "superadmin")
                {
                    var rawValue = data.value.Where(w => accessibleIdList.Contains(w.Id)).ToList();
                    data.value = rawValue;
                }

                // The body is parsed a second time as a JObject because the count annotation is
                // read from the raw JSON, not from the typed result.
                var jsonOStr = JObject.Parse(response.Content);

                // data.count is set only when the upstream body carries the annotation. It is the
                // upstream figure and is not recomputed after the company filter, so it can be
                // larger than the number of rows returned.
                if (jsonOStr["@odata.count"] != null) data.count = Convert.ToInt64(jsonOStr["@odata.count"]);

                return data.ToJsonResult();
            }
            catch (Exception exception)
            {
                // Failures in token decoding, the upstream call, JSON parsing and the database
                // query all come back through this catch as a server-error JsonResult.
                return InternalServerErrorResponse(exception.GetExceptionDetails());
            }
        }

        /// <summary>
        /// Follows the same flow as FFBranches, but access is keyed on branch id and limited to
        /// branches registered for both the token's company and its server GUID.
        /// </summary>
        [AllowAnonymous]
        [HttpGet]
        public JsonResult AllServerBranches()
        {
            try
            {
                var decryptedAccessToken = GetDecryptedAccessToken();

                if (decryptedAccessToken.IsNullOrEmpty())
                    return NotAllowedResponse();

                var response = Utility.QueryOdata(Request, "AllServerBranches");

                if (response.StatusCode != HttpStatusCode.OK)
                {
                    var err = response.Serialize();
                    return InternalServerErrorResponse(err);
                }

                var data = JsonConvert.DeserializeObject<ODataResponse<AllServerBranches>>(response.Content);

                var resultIDList = data.value.Select(s => s.Id).ToList();
                // Both conditions must hold, so a non-superadmin token whose ServerGUID differs
                // from a row's server gets nothing from that server, even within its own company.
                var accessibleIdList = _retailCamControlPanelContext.AllServerBranches.Where(w =>
                        w.CompanyId == decryptedAccessToken.CompanyID && decryptedAccessToken.ServerGUID == w.ServerGuid)
                    .Select(s => s.BranchId).ToList();
                if (decryptedAccessToken.Role != "superadmin")
                {
                    // Upstream rows are matched on BranchId, not Id, against the branch ids
                    // selected above.
                    var rawValue = data.value.Where(w => accessibleIdList.Contains(w.BranchId)).ToList();
                    data.value = rawValue;
                }

                var jsonOStr = JObject.Parse(response.Content);

                if (jsonOStr["@odata.count"] != null) data.count = Convert.ToInt64(jsonOStr["@odata.count"]);

                return data.ToJsonResult();
            }
            catch (Exception exception)
            {
                return InternalServerErrorResponse(exception.GetExceptionDetails());
            }
        }

        [HttpGet]
        public JsonResult AllServerSiteGroups()
        {
            try
            {
                var decryptedAccessToken = GetDecryptedAccessToken();

                if (decryptedAccessToken.IsNullOrEmpty())
                    return NotAllowedResponse();

                var response = Utility.QueryOdata(Request, "AllServerSiteGroups");

                if (response.StatusCode != HttpStatusCode.OK)
                {
                    var err = response.Serialize();
                    return InternalServerErrorResponse(err);
                }

                var data = JsonConvert.DeserializeObject<ODataResponse<AllServerSiteGroups>>(response.Content);

                var resultIDList = data.value.Select(s => s.Id).ToList();
                // Only the company is checked here, not the server GUID as in AllServerBranches; a
                // row is kept when its BranchId belongs to a site group of the caller's company.
                var accessibleIdList = _retailCamControlPanelContext.AllServerSiteGroups.Where(w => w.CompanyId == decryptedAccessToken.CompanyID)
                    .Select(s => s.BranchId).ToList();
                if (decryptedAccessToken.Role != "superadmin")
                {
                    var rawValue = data.value.Where(w => accessibleIdList.Contains(w.BranchId)).ToList();
                    data.value = rawValue;
                }

                var jsonOStr = JObject.Parse(response.Content);

                if (jsonOStr["@odata.count"] != null) data.count = Convert.ToInt64(jsonOStr["@odata.count"]);

                return data.ToJsonResult();
            }
            catch (Exception exception)
            {
                return InternalServerErrorResponse(exception.GetExceptionDetails());
            }
        }

        [HttpGet]
        public JsonResult Users()
        {
            try
            {
                var decryptedAccessToken = GetDecryptedAccessToken();

                if (decryptedAccessToken.IsNullOrEmpty())
                    return NotAllowedResponse();

                var response = Utility.QueryOdata(Request, "Users");

                if (response.StatusCode != HttpStatusCode.OK)
                {
                    var err = response.Serialize();
                    return InternalServerErrorResponse(err);
                }

                var data = JsonConvert.DeserializeObject<ODataResponse<Users>>(response.Content);
                // Users carry a CompanyCode, so non-superadmin callers are filtered on the token's
                // CompanyCode straight from the upstream rows, with no database lookup.
                if (decryptedAccessToken.Role != "superadmin")
                {
                    var rawValue = data.value.Where(w => w.CompanyCode== decryptedAccessToken.CompanyCode).ToList();
                    data.value = rawValue;
                }

                var jsonOStr = JObject.Parse(response.Content);

                if (jsonOStr["@odata.count"] != null) data.count = Convert.ToInt64(jsonOStr["@odata.count"]);

                return data.ToJsonResult();
            }
            catch (Exception exception)
            {
                return InternalServerErrorResponse(exception.GetExceptionDetails());
            }
        }

        [HttpGet]
        public JsonResult ConfigurationUserGroups()
        {
            try
            {
                var decryptedAccessToken = GetDecryptedAccessToken();

                if (decryptedAccessToken.IsNullOrEmpty())
                    return NotAllowedResponse();

                var response = Utility.QueryOdata(Request, "ConfigurationUserGroups");

                if (response.StatusCode != HttpStatusCode.OK)
                {
                    var err = response.Serialize();
                    return InternalServerErrorResponse(err);
                }

                var data = JsonConvert.DeserializeObject<ODataResponse<ConfigurationUserGroups>>(response.Content);
                if (decryptedAccessToken.Role != "superadmin")
                {
                    // Rows are filtered on the CompanyId each upstream row carries, compared with
                    // the token's CompanyID.
                    var rawValue = data.value.Where(w => w.CompanyId == decryptedAccessToken.CompanyID).ToList();
                    data.value = rawValue;
                }

                var jsonOStr = JObject.Parse(response.Content);

                if (jsonOStr["@odata.count"] != null) data.count = Convert.ToInt64(jsonOStr["@odata.count"]);

                return data.ToJsonResult();
            }
            catch (Exception exception)
            {
                return InternalServerErrorResponse(exception.GetExceptionDetails());
            }
        }

        [HttpGet]
        public JsonResult UserGroupSettings()
        {
            try
            {
                var decryptedAccessToken = GetDecryptedAccessToken();

                if (decryptedAccessToken.IsNullOrEmpty())
                    return NotAllowedResponse();

                var response = Utility.QueryOdata(Request, "UserGroupSettings");

                if (response.StatusCode != HttpStatusCode.OK)
                {
                    var err = response.Serialize();
                    return InternalServerErrorResponse(err);
                }

                var data = JsonConvert.DeserializeObject<ODataResponse<UserGroupSettings>>(response.Content);
                if (decryptedAccessToken.Role != "superadmin")
                {
                    // The company is reached through the ConfigurationUserGroup navigation, so
                    // every row needs that related object. A row without it throws inside the
                    // lambda, and the call ends as a server error.
                    var rawValue = data.value.Where(w => w.ConfigurationUserGroup.CompanyId == decryptedAccessToken.CompanyID).ToList();
                    data.value = rawValue;
                }

                var jsonOStr = JObject.Parse(response.Content);

                if (jsonOStr["@odata.count"] != null) data.count = Convert.ToInt64(jsonOStr["@odata.count"]);

                return data.ToJsonResult();
            }
            catch (Exception exception)
            {
                return InternalServerErrorResponse(exception.GetExceptionDetails());
            }
        }

        [HttpGet]
        public JsonResult UserGroupLinks()
        {
            try
            {
                var decryptedAccessToken = GetDecryptedAccessToken();

                if (decryptedAccessToken.IsNullOrEmpty())
                    return NotAllowedResponse();

                var response = Utility.QueryOdata(Request, "UserGroupLinks");

                if (response.StatusCode != HttpStatusCode.OK)
                {
                    var err = response.Serialize();
                    return InternalServerErrorResponse(err);
                }

                var data = JsonConvert.DeserializeObject<ODataResponse<UserGroupLinks>>(response.Content);
                if (decryptedAccessToken.Role != "superadmin")
                {
                    // The company is taken from the linked User's CompanyCode; a row whose User is
                    // null makes the lambda throw, and the whole call returns a server error.
                    var rawValue = data.value.Where(w => w.User.CompanyCode == decryptedAccessToken.CompanyCode).ToList();
                    data.value = rawValue;
                }

                var jsonOStr = JObject.Parse(response.Content);

                if (jsonOStr["@odata.count"] != null) data.count = Convert.ToInt64(jsonOStr["@odata.count"]);

                return data.ToJsonResult();
            }
            catch (Exception exception)
            {
                return InternalServerErrorResponse(exception.GetExceptionDetails());
            }
        }

        [HttpGet]
        public JsonResult Ffservers()
        {
            try
            {
                var decryptedAccessToken = GetDecryptedAccessToken();

                if (decryptedAccessToken.IsNullOrEmpty())
                    return NotAllowedResponse();

                var response = Utility.QueryOdata(Request, "Ffservers");

                if (response.StatusCode != HttpStatusCode.OK)
                {
                    var err = response.Serialize();
                    return InternalServerErrorResponse(err);
                }

                // No role or company filter is applied to servers, so any caller with a token gets
                // the rows exactly as the upstream returned them.
                var data = JsonConvert.DeserializeObject<ODataResponse<Ffservers>>(response.Content);

                var jsonOStr = JObject.Parse(response.Content);

                if (jsonOStr["@odata.count"] != null) data.count = Convert.ToInt64(jsonOStr["@odata.count"]);

                return data.ToJsonResult();

            }
            catch (Exception exception)
            {
                return InternalServerErrorResponse(exception.GetExceptionDetails());
            }
        }

        [HttpGet]
        public JsonResult SiteGroups()
        {
            try
            {
                var decryptedAccessToken = GetDecryptedAccessToken();

                if (decryptedAccessToken.IsNullOrEmpty())
                    return NotAllowedResponse();

                var response = Utility.QueryOdata(Request, "SiteGroups");

                if (response.StatusCode != HttpStatusCode.OK)
                {
                    var err = response.Serialize();
                    return InternalServerErrorResponse(err);
                }

                var data = JsonConvert.DeserializeObject<ODataResponse<SiteGroups>>(response.Content);

                var resultIDList = data.value.Select(s => s.CompanyId).ToList();
                if (decryptedAccessToken.Role != "superadmin")
                {
                    // A row is kept only when its own CompanyId equals the token's CompanyID;
                    // superadmin callers get the full upstream list.
                    var rawValue = data.value.Where(w => w.CompanyId == decryptedAccessToken.CompanyID).ToList();
                    data.value = rawValue;
                }

                var jsonOStr = JObject.Parse(response.Content);

                if (jsonOStr["@odata.count"] != null) data.count = Convert.ToInt64(jsonOStr["@odata.count"]);

                return data.ToJsonResult();
            }
            catch (Exception exception)
            {
                return InternalServerErrorResponse(exception.GetExceptionDetails());
            }
        }
    }
}
