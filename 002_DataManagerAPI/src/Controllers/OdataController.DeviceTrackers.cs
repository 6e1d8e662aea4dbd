/*
 * Exposes readers for site floor plans, action logs, device trackers and user site lists, plus
 * create, read, update and delete for product brands and create for product categories. Every
 * endpoint hands the call to the OData helpers in Utility. Each reader decrypts the caller's token
 * with GetDecryptedAccessToken, runs the query and deserializes the JSON into ODataResponse<T>. It
 * then narrows the rows for non-superadmin callers by company, user, server or serial number, and
 * copies "@odata.count" from the raw JSON into count. Writers decrypt the AccessToken and AToken
 * headers with DecryptHexAccessToken, and product brand updates and deletes also test company
 * ownership of the body through HasAccessibleEntityId. Upstream failures become internal server
 * errors on reads and 400 on writes.
 */
using System;
using System.Linq;
using DataManagerAPI.Databases.RetailCamControlPanel;
using DataManagerAPI.Helpers;
using DataManagerAPI.ViewModels;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;

namespace DataManagerAPI.Controllers
{
    public partial class OdataController : ControllerBase
    {
        /// <summary>
        /// Rows are scoped by the CompanyId of the floor plan view, checked against the same view
        /// in the local database.
        /// </summary>
        [HttpGet]
        public JsonResult SiteFloorPlanView()
        {
            try
            {
                var decryptedAccessToken = GetDecryptedAccessToken();
                if (decryptedAccessToken.IsNullOrEmpty())
                {
                    return NotAllowedResponse();
                }

                var queryRst = Utility.QueryOdata(Request, "SiteFloorPlanView");
                if (queryRst.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    ODataResponse<SiteFloorPlanView> content =
                        JsonConvert.DeserializeObject<ODataResponse<SiteFloorPlanView>>(queryRst.Content);
                    // CompanyId is nullable, and this projection runs for every caller, superadmin
                    // included. A returned row with a null CompanyId makes .Value throw
                    // InvalidOperationException, which the catch turns into an internal server
                    // error.
                    var idList = content.value.Select(s => s.CompanyId.Value).ToList();
                    // Selecting CompanyId from rows filtered on that same value yields an empty
                    // list or the token's CompanyID repeated. A non-superadmin caller therefore
                    // keeps its company's rows only if the local view holds at least one row for
                    // that company.
                    var accessibleIdList = _retailCamControlPanelContext.SiteFloorPlanView.Where(w => w.CompanyId == decryptedAccessToken.CompanyID).Select(s => s.CompanyId).ToList();
                    if (decryptedAccessToken.Role != "superadmin")
                    {
                        var data = content.value.Where(w => accessibleIdList.Contains(w.CompanyId.Value)).ToList();
                        content.value = data;
                    }

                    var contentJo = JObject.Parse(queryRst.Content);
                    if (contentJo["@odata.count"] != null)
                    {
                        content.count = Convert.ToInt64(contentJo["@odata.count"]);
                    }

                    return content.ToJsonResult();
                }

                var resultData = queryRst.Serialize();
                return InternalServerErrorResponse(resultData);
            }
            catch (Exception e)
            {
                return InternalServerErrorResponse(e.GetExceptionDetails());
            }
        }

        [HttpGet]
        public JsonResult GeneralActionLogs()
        {
            try
            {
                var decryptedAccessToken = GetDecryptedAccessToken();
                if (decryptedAccessToken.IsNullOrEmpty())
                {
                    return NotAllowedResponse();
                }

                var queryRst = Utility.QueryOdata(Request, "GeneralActionLogs");
                if (queryRst.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    ODataResponse<GeneralActionLogs> content =
                        JsonConvert.DeserializeObject<ODataResponse<GeneralActionLogs>>(queryRst.Content);
                    if (decryptedAccessToken.Role != "superadmin")
                    {
                        // Non-superadmin callers see only entries whose UserId equals the token's
                        // UserID, not every entry of their company. Superadmin callers see all
                        // returned entries.
                        var data = content.value.Where(w => w.UserId == decryptedAccessToken.UserID).ToList();
                        content.value = data;
                    }

                    var contentJo = JObject.Parse(queryRst.Content);
                    if (contentJo["@odata.count"] != null)
                    {
                        content.count = Convert.ToInt64(contentJo["@odata.count"]);
                    }

                    return content.ToJsonResult();
                }

                var resultData = queryRst.Serialize();
                return InternalServerErrorResponse(resultData);
            }
            catch (Exception e)
            {
                return InternalServerErrorResponse(e.GetExceptionDetails());
            }
        }

        [HttpGet]
        public JsonResult DeviceTrackerView()
        {
            try
            {
                var decryptedAccessToken = GetDecryptedAccessToken();
                if (decryptedAccessToken.IsNullOrEmpty())
                {
                    return NotAllowedResponse();
                }

                var queryRst = Utility.QueryOdata(Request, "DeviceTrackerView");
                if (queryRst.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    ODataResponse<DeviceTrackerView> content =
                        JsonConvert.DeserializeObject<ODataResponse<DeviceTrackerView>>(queryRst.Content);
                    if (decryptedAccessToken.Role != "superadmin")
                    {
                        // Ownership is by serial number. The CompanySerial values of
                        // OptimizedDeviceTrackerView rows for the token's CompanyID are fetched,
                        // only for non-superadmin callers, and returned rows are kept when their
                        // CompanySerial is among them. Example: serials [A1, B2] keep a row with
                        // A1 and drop one with C3.
                        var accessibleSerialList = _retailCamControlPanelContext.OptimizedDeviceTrackerView.Where(w => w.CompanyId == decryptedAccessToken.CompanyID).Select(s => s.CompanySerial).ToList();
                        var data = content.value.Where(w => accessibleSerialList.Contains(w.CompanySerial)).ToList();
                        content.value = data;
                    }

                    var contentJo = JObject.Parse(queryRst.Content);
                    if (contentJo["@odata.count"] != null)
                    {
                        content.count = Convert.ToInt64(contentJo["@odata.count"]);
                    }

                    return content.ToJsonResult();
                }

                var resultData = queryRst.Serialize();
                return InternalServerErrorResponse(resultData);
            }
            catch (Exception e)
            {
                return InternalServerErrorResponse(e.GetExceptionDetails());
            }
        }

        [HttpGet]
        public JsonResult DeviceTrackers()
        {
            try
            {
                var decryptedAccessToken = GetDecryptedAccessToken();
                if (decryptedAccessToken.IsNullOrEmpty())
                {
                    return NotAllowedResponse();
                }

                var queryRst = Utility.QueryOdata(Request, "DeviceTrackers");
                if (queryRst.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    ODataResponse<DeviceTrackers> content =
                        JsonConvert.DeserializeObject<ODataResponse<DeviceTrackers>>(queryRst.Content);
                    if (decryptedAccessToken.Role != "superadmin")
                    {
                        // The allowed serials come from OptimizedDeviceTrackerView even though the
                        // rows being filtered come from the DeviceTrackers entity set, so a
                        // tracker missing from that view is dropped for non-superadmin callers.
                        var accessibleSerialList = _retailCamControlPanelContext.OptimizedDeviceTrackerView.Where(w => w.CompanyId == decryptedAccessToken.CompanyID).Select(s => s.CompanySerial).ToList();
                        var data = content.value.Where(w => accessibleSerialList.Contains(w.CompanySerial)).ToList();
                        content.value = data;
                    }

                    var contentJo = JObject.Parse(queryRst.Content);
                    if (contentJo["@odata.count"] != null)
                    {
                        content.count = Convert.ToInt64(contentJo["@odata.count"]);
                    }

                    return content.ToJsonResult();
                }

                var resultData = queryRst.Serialize();
                return InternalServerErrorResponse(resultData);
            }
            catch (Exception e)
            {
                return InternalServerErrorResponse(e.GetExceptionDetails());
            }
        }

        [HttpGet]
        public JsonResult SiteFloorplanDetails()
        {
            try
            {
                var decryptedAccessToken = GetDecryptedAccessToken();
                if (decryptedAccessToken.IsNullOrEmpty())
                {
                    return NotAllowedResponse();
                }
                var queryRst = Utility.QueryOdata(Request, "SiteFloorplanDetails");
                if (queryRst.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    ODataResponse<SiteFloorplanDetails> content =
                        JsonConvert.DeserializeObject<ODataResponse<SiteFloorplanDetails>>(queryRst.Content);
                    if (decryptedAccessToken.Role != "superadmin")
                    {
                        // The filter compares each returned row's CompanyId with the token
                        // directly, with no database lookup.
                        var data = content.value.Where(w => w.CompanyId == decryptedAccessToken.CompanyID).ToList();
                        content.value = data;
                    }

                    var contentJo = JObject.Parse(queryRst.Content);
                    if (contentJo["@odata.count"] != null)
                    {
                        content.count = Convert.ToInt64(contentJo["@odata.count"]);
                    }

                    return content.ToJsonResult();
                }

                var resultData = queryRst.Serialize();
                return InternalServerErrorResponse(resultData);
            }
            catch (Exception e)
            {
                return InternalServerErrorResponse(e.GetExceptionDetails());
            }
        }

        [HttpGet]
        public JsonResult AllUserAccessibleSiteListView()
        {
            try
            {
                var decryptedAccessToken = GetDecryptedAccessToken();
                if (decryptedAccessToken.IsNullOrEmpty())
                {
                    return NotAllowedResponse();
                }
                var queryRst = Utility.QueryOdata(Request, "AllUserAccessibleSiteListView");
                if (queryRst.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    ODataResponse<AllUserAccessibleSiteListView> content =
                        JsonConvert.DeserializeObject<ODataResponse<AllUserAccessibleSiteListView>>(queryRst.Content);
                    if (decryptedAccessToken.Role != "superadmin")
                    {
                        // Both CompanyId and ServerGuid must equal the token's values, so a row of
                        // the right company belonging to another server is dropped.
                        var data = content.value.Where(w => w.CompanyId == decryptedAccessToken.CompanyID && w.ServerGuid == decryptedAccessToken.ServerGUID).ToList();
                        content.value = data;
                    }

                    var contentJo = JObject.Parse(queryRst.Content);
                    if (contentJo["@odata.count"] != null)
                    {
                        content.count = Convert.ToInt64(contentJo["@odata.count"]);
                    }

                    return content.ToJsonResult();
                }

                var resultData = queryRst.Serialize();
                return InternalServerErrorResponse(resultData);
            }
            catch (Exception e)
            {
                return InternalServerErrorResponse(e.GetExceptionDetails());
            }
        }

        public JsonResult ClientUserAccessibleSiteListView()
        {
            try
            {
                var decryptedAccessToken = GetDecryptedAccessToken();
                if (decryptedAccessToken.IsNullOrEmpty())
                {
                    return NotAllowedResponse();
                }
                var queryRst = Utility.QueryOdata(Request, "ClientUserAccessibleSiteListView");
                // The flag is false when the response URI string contains "&export=true", e.g.
                // "...?$top=50&export=true". A URI with "?export=true" as its first parameter does
                // not match, because the test needs the leading "&". It is read before the status
                // check, so it is evaluated for failed queries too.
                var isNormalQuery = !queryRst.ResponseUri.OriginalString.Contains("&export=true");
                if (queryRst.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    ODataResponse<ClientUserAccessibleSiteListView> content =
                        JsonConvert.DeserializeObject<ODataResponse<ClientUserAccessibleSiteListView>>(queryRst.Content);
                    if (decryptedAccessToken.Role != "superadmin")
                    {
                        // Non-superadmin callers keep only rows whose CompanyId equals the token's
                        // CompanyID.
                        var data = content.value.Where(w => w.CompanyId == decryptedAccessToken.CompanyID).ToList();
                        content.value = data;
                    }

                    var contentJo = JObject.Parse(queryRst.Content);
                    if (contentJo["@odata.count"] != null)
                    {
                        content.count = Convert.ToInt64(contentJo["@odata.count"]);
                    }

                    return content.ToJsonResult();
                }

                var resultData = queryRst.Serialize();
                return InternalServerErrorResponse(resultData);
            }
            catch (Exception e)
            {
                return InternalServerErrorResponse(e.GetExceptionDetails());
            }
        }

        public JsonResult OptimizedDeviceTrackerView()
        {
            try
            {
                var decryptedAccessToken = GetDecryptedAccessToken();
                if (decryptedAccessToken.IsNullOrEmpty())
                {
                    return NotAllowedResponse();
                }
                var queryRst = Utility.QueryOdata(Request, "OptimizedDeviceTrackerView");
                if (queryRst.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    ODataResponse<OptimizedDeviceTrackerView> content =
                        JsonConvert.DeserializeObject<ODataResponse<OptimizedDeviceTrackerView>>(queryRst.Content);
                    if (decryptedAccessToken.Role != "superadmin")
                    {
                        // The same direct company comparison as the client site list; superadmin
                        // callers receive every returned row.
                        var data = content.value.Where(w => w.CompanyId == decryptedAccessToken.CompanyID).ToList();
                        content.value = data;
                    }

                    var contentJo = JObject.Parse(queryRst.Content);
                    if (contentJo["@odata.count"] != null)
                    {
                        content.count = Convert.ToInt64(contentJo["@odata.count"]);
                    }

                    return content.ToJsonResult();
                }

                var resultData = queryRst.Serialize();
                return InternalServerErrorResponse(resultData);
            }
            catch (Exception e)
            {
                return InternalServerErrorResponse(e.GetExceptionDetails());
            }
        }

        [HttpPost]
        public IActionResult PostProductBrands()
        {
            try
            {
                var accessToken = (string) Request.Headers["AccessToken"];
                var atoken = (string) Request.Headers["AToken"];
                // DecryptHexAccessToken is called with two arguments here, while the bus station
                // file passes an empty third. Any non-null result is enough to create a brand,
                // since no role test follows.
                var accessTokenModel = Utility.DecryptHexAccessToken(accessToken, atoken);
                if (accessTokenModel == null)
                {
                    return Unauthorized();
                }

                var entityPath = "ProductBrands";
                var queryRst = Utility.PostOdataEntity(Request, entityPath);
                // Only an upstream 200 counts as success; any other status, including 201, gives
                // 400.
                if (queryRst.StatusCode != System.Net.HttpStatusCode.OK)
                {
                    return BadRequest();
                }

                ODataResponse<ProductBrands> content =
                    JsonConvert.DeserializeObject<ODataResponse<ProductBrands>>(queryRst.Content);
                return Ok(content);
            }
            catch (Exception)
            {
                return BadRequest();
            }
        }

        [HttpGet]
        public IActionResult GetProductBrands()
        {
            try
            {
                var decryptedAccessToken = GetDecryptedAccessToken();
                if (decryptedAccessToken.IsNullOrEmpty())
                {
                    return NotAllowedResponse();
                }
                var queryRst = Utility.QueryOdata(Request, "ProductBrands");
                if (queryRst.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    ODataResponse<ProductBrands> content =
                        JsonConvert.DeserializeObject<ODataResponse<ProductBrands>>(queryRst.Content);
                    var idList = content.value.Select(s => s.Id).ToList();
                    // The local ProductBrands table decides ownership. A brand returned upstream
                    // but missing locally, or tied to another CompanyId, is dropped for
                    // non-superadmin callers. The query runs for superadmin callers too.
                    var accessibleIdList = _retailCamControlPanelContext.ProductBrands.Where(w => w.CompanyId == decryptedAccessToken.CompanyID).Select(s => s.Id).ToList();
                    if (decryptedAccessToken.Role != "superadmin")
                    {
                        var data = content.value.Where(w => accessibleIdList.Contains(w.Id)).ToList();
                        content.value = data;
                    }

                    var contentJo = JObject.Parse(queryRst.Content);
                    if (contentJo["@odata.count"] != null)
                    {
                        content.count = Convert.ToInt64(contentJo["@odata.count"]);
                    }

                    return content.ToJsonResult();
                }

                var resultData = queryRst.Serialize();
                return InternalServerErrorResponse(resultData);
            }
            catch (Exception e)
            {
                return InternalServerErrorResponse(e.GetExceptionDetails());
            }
        }

        [HttpPatch]
        public IActionResult UpdateProductBrands([FromBody] object entity)
        {
            try
            {
                var accessToken = (string) Request.Headers["AccessToken"];
                var atoken = (string) Request.Headers["AToken"];
                var accessTokenModel = Utility.DecryptHexAccessToken(accessToken, atoken);
                if (accessTokenModel == null)
                {
                    return Unauthorized();
                }

                // Non-superadmin callers pass only when HasAccessibleEntityId accepts the body
                // against the company's brand ids, converted to strings. The && short-circuits, so
                // superadmin callers skip the database query.
                if (accessTokenModel.Role != "superadmin" && !HasAccessibleEntityId(_retailCamControlPanelContext.ProductBrands.Where(w => w.CompanyId == accessTokenModel.CompanyID).Select(s => s.Id).ToList().Select(s => s.ToString()), entity))
                {
                    return Unauthorized();
                }

                var entityPath = "ProductBrands";
                var queryRst = Utility.PatchOdataEntity(Request, entityPath, entity);
                // Only an upstream 204 becomes 204; every other status, including 200, gives 400.
                if (queryRst.StatusCode != System.Net.HttpStatusCode.NoContent)
                {
                    return BadRequest();
                }

                return NoContent();
            }
            catch (Exception)
            {
                return BadRequest();
            }
        }

        [HttpDelete]
        public IActionResult DeleteProductBrands([FromBody] object entity)
        {
            try
            {
                var accessToken = (string) Request.Headers["AccessToken"];
                var atoken = (string) Request.Headers["AToken"];
                var accessTokenModel = Utility.DecryptHexAccessToken(accessToken, atoken);
                if (accessTokenModel == null)
                {
                    return Unauthorized();
                }

                // Uses the same ownership test as the update, built from the company's brand ids
                // as strings.
                if (accessTokenModel.Role != "superadmin" && !HasAccessibleEntityId(_retailCamControlPanelContext.ProductBrands.Where(w => w.CompanyId == accessTokenModel.CompanyID).Select(s => s.Id).ToList().Select(s => s.ToString()), entity))
                {
                    return Unauthorized();
                }

                var entityPath = "ProductBrands";
                // The body object that passed the ownership test is serialized to text for
                // DeleteOdataEntity.
                var queryRst = Utility.DeleteOdataEntity(Request, entityPath, entity.Serialize());
                if (queryRst.StatusCode != System.Net.HttpStatusCode.NoContent)
                {
                    return BadRequest();
                }

                return NoContent();
            }
            catch (Exception)
            {
                return BadRequest();
            }
        }

        [HttpPost]
        public IActionResult PostProductCategories()
        {
            try
            {
                var accessToken = (string) Request.Headers["AccessToken"];
                var atoken = (string) Request.Headers["AToken"];
                // As with brands, any token that decrypts to a non-null value may create a
                // category; there is no role or company test.
                var accessTokenModel = Utility.DecryptHexAccessToken(accessToken, atoken);
                if (accessTokenModel == null)
                {
                    return Unauthorized();
                }

                var entityPath = "ProductCategories";
                var queryRst = Utility.PostOdataEntity(Request, entityPath);
                // Only an upstream 200 returns the deserialized ODataResponse<ProductCategories>
                // through Ok; any other status gives 400, and any exception also gives 400.
                if (queryRst.StatusCode != System.Net.HttpStatusCode.OK)
                {
                    return BadRequest();
                }

                ODataResponse<ProductCategories> content =
                    JsonConvert.DeserializeObject<ODataResponse<ProductCategories>>(queryRst.Content);
                return Ok(content);
            }
            catch (Exception)
            {
                return BadRequest();
            }
        }
    }
}
