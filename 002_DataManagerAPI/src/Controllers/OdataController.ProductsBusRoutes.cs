/*
 * Exposes HTTP endpoints that pass create, query, update and delete requests for product
 * categories, products, video schedules, bus routes, bus trips and bus stations on to an OData
 * service through Utility, and limit what a caller sees or changes by a decrypted access token.
 * Query handlers get the token from GetDecryptedAccessToken and forward the request. For a
 * non-superadmin they then either trim the returned rows to ids owned by the caller's company in
 * the control-panel database or, for routes and trips, refuse. Update and delete handlers decrypt
 * the AccessToken and AToken headers themselves. Before forwarding, they check the body against
 * the company's ids, or for routes and trips they require superadmin. Success is judged by the
 * upstream status: 200 for queries and creates, 204 for updates and deletes.
 */
using System;
using System.Linq;
using System.Net;
using DataManagerAPI.Databases.RetailCamControlPanel;
using DataManagerAPI.Helpers;
using DataManagerAPI.ViewModels;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Microsoft.AspNetCore.Authorization;

#nullable enable

namespace DataManagerAPI.Controllers
{
    public partial class OdataController : ControllerBase
    {
        /// <summary>
        /// Returns the product categories the caller may see. A non-superadmin gets only rows whose
        /// Id is among the categories stored for the token's CompanyID. For example, upstream rows
        /// A and C, with the company owning A and B, leave only A in the reply.
        /// </summary>
        [HttpGet]
        public IActionResult GetProductCategories()
        {
            try
            {
                var decryptedAccessToken = GetDecryptedAccessToken();
                // A missing or empty token stops here, before any upstream call is made.
                if (decryptedAccessToken.IsNullOrEmpty()) return NotAllowedResponse();
                // Passes the incoming request to Utility.QueryOdata for the ProductCategories set.
                // Only a 200 answer is treated as data. Any other status is serialized into a 500
                // reply below.
                var response = Utility.QueryOdata(Request, "ProductCategories");
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    var responseObject = JsonConvert.DeserializeObject<ODataResponse<ProductCategories>>(response.Content);
                    // The owned ids come from the local database for the token's company. The list
                    // is built on every call, but only the non-superadmin branch below reads it.
                    var accessibleIdList = _retailCamControlPanelContext.ProductCategories.Where(w => w.CompanyId == decryptedAccessToken.CompanyID).Select(s => s.Id).ToList();
                    // The role check is an exact, case-sensitive string comparison, so only the
                    // value "superadmin" skips the filter.
                    if (decryptedAccessToken.Role != "superadmin")
                    {
                        var newValue = responseObject.value.Where(w => accessibleIdList.Contains(w.Id)).ToList();
                        responseObject.value = newValue;
                    }

                    // The total is copied from the upstream body's "@odata.count" when that key is
                    // present. It is the figure the upstream service sent, not a count of the rows
                    // left after the company filter.
                    var jo = JObject.Parse(response.Content);
                    if (jo["@odata.count"] != null) responseObject.count = Convert.ToInt64(jo["@odata.count"]);
                    return responseObject.ToJsonResult();
                }

                // The upstream response itself becomes the error detail, so the caller sees what
                // came back instead of the data.
                var errorMessage = response.Serialize();
                return InternalServerErrorResponse(errorMessage);
            }
            catch (Exception e)
            {
                // Any thrown error, including a failure to parse the upstream JSON, becomes a 500
                // that carries the exception details.
                return InternalServerErrorResponse(e.GetExceptionDetails());
            }
        }

        /// <summary>
        /// Updates product categories. Unlike the query handlers, this reads the token straight
        /// from the request headers, and a token that does not decrypt gives 401.
        /// </summary>
        [HttpPatch]
        public IActionResult UpdateProductCategories([FromBody] object entity)
        {
            try
            {
                // Casting a missing header gives null. Whether a null value decrypts is left to
                // Utility.DecryptHexAccessToken.
                string accessToken = (string)Request.Headers["AccessToken"];
                string aToken = (string)Request.Headers["AToken"];
                AccessToken? ath = Utility.DecryptHexAccessToken(accessToken, aToken);
                if (ath == null) return Unauthorized();
                // A non-superadmin may patch only when HasAccessibleEntityId accepts the body
                // against the string forms of the company's category ids. Otherwise the reply is
                // 401 and nothing is forwarded.
                if (ath.Role != "superadmin" && !HasAccessibleEntityId(_retailCamControlPanelContext.ProductCategories.Where(w => w.CompanyId == ath.CompanyID).Select(s => s.Id).ToList().Select(s => s.ToString()), entity)) return Unauthorized();
                // Only a 204 from the upstream service counts as success. Any other status, and
                // any exception, is reported as a 400 with no detail.
                var response = Utility.PatchOdataEntity(Request, "ProductCategories",entity);
                if (response.StatusCode == HttpStatusCode.NoContent)
                {
                    
                    return NoContent();
                }

                return BadRequest();
            }
            catch (Exception)
            {
                return BadRequest();
            }
        }

        /// <summary>
        /// Deletes product categories with the same token and ownership checks as the update.
        /// </summary>
        [HttpDelete]
        public IActionResult DeleteProductCategories([FromBody] object entity)
        {
            try
            {
                string accessToken = (string)Request.Headers["AccessToken"];
                string aToken = (string)Request.Headers["AToken"];
                AccessToken? ath = Utility.DecryptHexAccessToken(accessToken, aToken);
                if (ath == null) return Unauthorized();
                if (ath.Role != "superadmin" && !HasAccessibleEntityId(_retailCamControlPanelContext.ProductCategories.Where(w => w.CompanyId == ath.CompanyID).Select(s => s.Id).ToList().Select(s => s.ToString()), entity)) return Unauthorized();
                // The body is serialized before it is handed on, whereas the PATCH handlers pass
                // the object itself.
                var response = Utility.DeleteOdataEntity(Request, "ProductCategories",entity.Serialize());
                if (response.StatusCode == HttpStatusCode.NoContent)
                {
                    
                    return NoContent();
                }

                return BadRequest();
            }
            catch (Exception)
            {
                return BadRequest();
            }
        }

        /// <summary>
        /// Creates a product. The only requirement is a token that decrypts: no role or company
        /// check runs before the body is forwarded.
        /// </summary>
        [HttpPost]
        public IActionResult PostProducts()
        {
            try
            {
                string accessToken = (string)Request.Headers["AccessToken"];
                string aToken = (string)Request.Headers["AToken"];
                AccessToken? ath = Utility.DecryptHexAccessToken(accessToken, aToken);
                if (ath == null) return Unauthorized();
                string table = "Products";

                var response = Utility.PostOdataEntity(Request, table);
                // A create must come back as exactly 200. Any other upstream status, 201 included,
                // gives 400.
                if (response.StatusCode != HttpStatusCode.OK)
                {
                    return BadRequest();
                }

                // The upstream body is parsed into the OData wrapper for products and returned
                // with 200.
                var responseObject = JsonConvert.DeserializeObject<ODataResponse<Products>>(response.Content);

                return Ok(responseObject);
            }
            catch (Exception)
            {
                return BadRequest();
            }
        }

        /// <summary>
        /// Follows the same flow as the category query, but against the Products set and the
        /// products stored for the token's CompanyID.
        /// </summary>
        [HttpGet]
        public IActionResult GetProducts()
        {
            try
            {
                var decryptedAccessToken = GetDecryptedAccessToken();
                if (decryptedAccessToken.IsNullOrEmpty()) return NotAllowedResponse();
                // The non-OK path and the exception path behave as in GetProductCategories: both
                // produce a 500 carrying the detail.
                var response = Utility.QueryOdata(Request, "Products");
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    var responseObject = JsonConvert.DeserializeObject<ODataResponse<Products>>(response.Content);
                    var accessibleIdList = _retailCamControlPanelContext.Products.Where(w => w.CompanyId == decryptedAccessToken.CompanyID).Select(s => s.Id).ToList();
                    if (decryptedAccessToken.Role != "superadmin")
                    {
                        var newValue = responseObject.value.Where(w => accessibleIdList.Contains(w.Id)).ToList();
                        responseObject.value = newValue;
                    }

                    var jo = JObject.Parse(response.Content);
                    if (jo["@odata.count"] != null) responseObject.count = Convert.ToInt64(jo["@odata.count"]);
                    return responseObject.ToJsonResult();
                }

                var errorMessage = response.Serialize();
                return InternalServerErrorResponse(errorMessage);
            }
            catch (Exception e)
            {
                return InternalServerErrorResponse(e.GetExceptionDetails());
            }
        }

        /// <summary>
        /// Updates products. The ownership list is the ids of products stored for the token's
        /// CompanyID.
        /// </summary>
        [HttpPatch]
        public IActionResult UpdateProducts([FromBody] object entity)
        {
            try
            {
                string accessToken = (string)Request.Headers["AccessToken"];
                string aToken = (string)Request.Headers["AToken"];
                AccessToken? ath = Utility.DecryptHexAccessToken(accessToken, aToken);
                if (ath == null) return Unauthorized();
                // Superadmin skips the ownership check entirely, so it may patch any product the
                // upstream service accepts.
                if (ath.Role != "superadmin" && !HasAccessibleEntityId(_retailCamControlPanelContext.Products.Where(w => w.CompanyId == ath.CompanyID).Select(s => s.Id).ToList().Select(s => s.ToString()), entity)) return Unauthorized();
                var response = Utility.PatchOdataEntity(Request, "Products",entity);
                if (response.StatusCode == HttpStatusCode.NoContent)
                {
                    
                    return NoContent();
                }

                return BadRequest();
            }
            catch (Exception)
            {
                return BadRequest();
            }
        }

        /// <summary>
        /// Deletes products under the same checks as UpdateProducts, and forwards the body in
        /// serialized form.
        /// </summary>
        [HttpDelete]
        public IActionResult DeleteProducts([FromBody] object entity)
        {
            try
            {
                string accessToken = (string)Request.Headers["AccessToken"];
                string aToken = (string)Request.Headers["AToken"];
                AccessToken? ath = Utility.DecryptHexAccessToken(accessToken, aToken);
                if (ath == null) return Unauthorized();
                if (ath.Role != "superadmin" && !HasAccessibleEntityId(_retailCamControlPanelContext.Products.Where(w => w.CompanyId == ath.CompanyID).Select(s => s.Id).ToList().Select(s => s.ToString()), entity)) return Unauthorized();
                var response = Utility.DeleteOdataEntity(Request, "Products",entity.Serialize());
                if (response.StatusCode == HttpStatusCode.NoContent)
                {
                    
                    return NoContent();
                }

                return BadRequest();
            }
            catch (Exception)
            {
                return BadRequest();
            }
        }

        /// <summary>
        /// Creates a video schedule, with only the token-decryption check, as PostProducts does.
        /// </summary>
        [HttpPost]
        public IActionResult PostFfvideoSchedules()
        {
            try
            {
                string accessToken = (string)Request.Headers["AccessToken"];
                string aToken = (string)Request.Headers["AToken"];
                AccessToken? ath = Utility.DecryptHexAccessToken(accessToken, aToken);
                if (ath == null) return Unauthorized();
                string table = "FfvideoSchedules";

                var response = Utility.PostOdataEntity(Request, table);
                if (response.StatusCode != HttpStatusCode.OK)
                {
                    return BadRequest();
                }

                var responseObject = JsonConvert.DeserializeObject<ODataResponse<FfvideoSchedules>>(response.Content);

                return Ok(responseObject);
            }
            catch (Exception)
            {
                return BadRequest();
            }
        }

        /// <summary>
        /// Queries video schedules. Unlike products and categories, ownership here is decided by
        /// the schedule's CompanyCode matching the token's CompanyCode, not by CompanyID.
        /// </summary>
        [HttpGet]
        public IActionResult GetFfvideoSchedules()
        {
            try
            {
                var decryptedAccessToken = GetDecryptedAccessToken();
                if (decryptedAccessToken.IsNullOrEmpty()) return NotAllowedResponse();
                var response = Utility.QueryOdata(Request, "FfvideoSchedules");
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    var responseObject = JsonConvert.DeserializeObject<ODataResponse<FfvideoSchedules>>(response.Content);
                    var accessibleIdList = _retailCamControlPanelContext.FfvideoSchedules.Where(w => w.CompanyCode == decryptedAccessToken.CompanyCode).Select(s => s.Id).ToList();
                    if (decryptedAccessToken.Role != "superadmin")
                    {
                        var newValue = responseObject.value.Where(w => accessibleIdList.Contains(w.Id)).ToList();
                        responseObject.value = newValue;
                    }

                    var jo = JObject.Parse(response.Content);
                    // As in the other queries, the count is taken from the raw upstream body
                    // rather than from the filtered list.
                    if (jo["@odata.count"] != null) responseObject.count = Convert.ToInt64(jo["@odata.count"]);
                    return responseObject.ToJsonResult();
                }

                var errorMessage = response.Serialize();
                return InternalServerErrorResponse(errorMessage);
            }
            catch (Exception e)
            {
                return InternalServerErrorResponse(e.GetExceptionDetails());
            }
        }

        /// <summary>
        /// Updates video schedules, checking the body against the schedule ids owned by the token's
        /// CompanyCode.
        /// </summary>
        [HttpPatch]
        public IActionResult UpdateFfvideoSchedules([FromBody] object entity)
        {
            try
            {
                string accessToken = (string)Request.Headers["AccessToken"];
                string aToken = (string)Request.Headers["AToken"];
                AccessToken? ath = Utility.DecryptHexAccessToken(accessToken, aToken);
                if (ath == null) return Unauthorized();
                if (ath.Role != "superadmin" && !HasAccessibleEntityId(_retailCamControlPanelContext.FfvideoSchedules.Where(w => w.CompanyCode == ath.CompanyCode).Select(s => s.Id).ToList().Select(s => s.ToString()), entity)) return Unauthorized();
                var response = Utility.PatchOdataEntity(Request, "FfvideoSchedules",entity);
                if (response.StatusCode == HttpStatusCode.NoContent)
                {
                    
                    return NoContent();
                }

                return BadRequest();
            }
            catch (Exception)
            {
                return BadRequest();
            }
        }

        /// <summary>
        /// Deletes video schedules under the same CompanyCode ownership check as the update.
        /// </summary>
        [HttpDelete]
        public IActionResult DeleteFfvideoSchedules([FromBody] object entity)
        {
            try
            {
                string accessToken = (string)Request.Headers["AccessToken"];
                string aToken = (string)Request.Headers["AToken"];
                AccessToken? ath = Utility.DecryptHexAccessToken(accessToken, aToken);
                if (ath == null) return Unauthorized();
                if (ath.Role != "superadmin" && !HasAccessibleEntityId(_retailCamControlPanelContext.FfvideoSchedules.Where(w => w.CompanyCode == ath.CompanyCode).Select(s => s.Id).ToList().Select(s => s.ToString()), entity)) return Unauthorized();
                // As with the other deletes, only a 204 upstream answer counts as done, and
                // everything else returns 400.
                var response = Utility.DeleteOdataEntity(Request, "FfvideoSchedules",entity.Serialize());
                if (response.StatusCode == HttpStatusCode.NoContent)
                {
                    
                    return NoContent();
                }

                return BadRequest();
            }
            catch (Exception)
            {
                return BadRequest();
            }
        }

        /// <summary>
        /// Creates a bus route. Any caller whose token decrypts may do this, although reading,
        /// updating and deleting routes below is limited to superadmin.
        /// </summary>
        [HttpPost]
        public IActionResult PostBusRoutes()
        {
            try
            {
                string accessToken = (string)Request.Headers["AccessToken"];
                string aToken = (string)Request.Headers["AToken"];
                AccessToken? ath = Utility.DecryptHexAccessToken(accessToken, aToken);
                if (ath == null) return Unauthorized();
                string table = "BusRoutes";

                var response = Utility.PostOdataEntity(Request, table);
                if (response.StatusCode != HttpStatusCode.OK)
                {
                    return BadRequest();
                }

                var responseObject = JsonConvert.DeserializeObject<ODataResponse<BusRoutes>>(response.Content);

                return Ok(responseObject);
            }
            catch (Exception)
            {
                return BadRequest();
            }
        }

        /// <summary>
        /// Queries bus routes for superadmin callers only. There is no per-company filter, so every
        /// other role gets the not-allowed reply. Because the return type is JsonResult, every
        /// branch, error replies included, must produce a JsonResult.
        /// </summary>
        [HttpGet]
        public JsonResult BusRoutes()
        {
            try
            {
                var decryptedAccessToken = GetDecryptedAccessToken();
                if (decryptedAccessToken.IsNullOrEmpty()) return NotAllowedResponse();
                var response = Utility.QueryOdata(Request, "BusRoutes");
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    // The upstream query and deserialization happen before the role check. A
                    // non-superadmin therefore still causes one OData call before being refused.
                    var responseObject = JsonConvert.DeserializeObject<ODataResponse<BusRoutes>>(response.Content);
                    if (decryptedAccessToken.Role != "superadmin")
                    {
                        return NotAllowedResponse();
                    }

                    var jo = JObject.Parse(response.Content);
                    // For superadmin the rows are returned unfiltered, with the upstream count
                    // attached when it is present.
                    if (jo["@odata.count"] != null) responseObject.count = Convert.ToInt64(jo["@odata.count"]);
                    return responseObject.ToJsonResult();
                }

                var errorMessage = response.Serialize();
                return InternalServerErrorResponse(errorMessage);
            }
            catch (Exception e)
            {
                return InternalServerErrorResponse(e.GetExceptionDetails());
            }
        }

        /// <summary>
        /// Updates a bus route. A non-superadmin gets the not-allowed reply here; 401 is returned
        /// only when the token fails to decrypt.
        /// </summary>
        [HttpPatch]
        public IActionResult BusRoutes(int key, [FromBody] object entity)
        {
            try
            {
                string accessToken = (string)Request.Headers["AccessToken"];
                string aToken = (string)Request.Headers["AToken"];
                AccessToken? ath = Utility.DecryptHexAccessToken(accessToken, aToken);
                if (ath == null) return Unauthorized();
                if (ath.Role != "superadmin") return NotAllowedResponse();
                var response = Utility.PatchOdataEntity(Request, "BusRoutes",entity);
                if (response.StatusCode == HttpStatusCode.NoContent)
                {
                    
                    return NoContent();
                }

                return BadRequest();
            }
            catch (Exception)
            {
                return BadRequest();
            }
        }

        /// <summary>
        /// Deletes a bus route. Only superadmin may do this, and the body is forwarded in
        /// serialized form.
        /// </summary>
        [HttpDelete]
        public IActionResult DeleteBusRoutes([FromBody] object entity)
        {
            try
            {
                string accessToken = (string)Request.Headers["AccessToken"];
                string aToken = (string)Request.Headers["AToken"];
                AccessToken? ath = Utility.DecryptHexAccessToken(accessToken, aToken);
                if (ath == null) return Unauthorized();
                if (ath.Role != "superadmin") return NotAllowedResponse();
                // Unlike the product and schedule deletes, no ownership list is built here,
                // because the role check above already limits the call to superadmin.
                var response = Utility.DeleteOdataEntity(Request, "BusRoutes",entity.Serialize());
                if (response.StatusCode == HttpStatusCode.NoContent)
                {
                    
                    return NoContent();
                }

                return BadRequest();
            }
            catch (Exception)
            {
                return BadRequest();
            }
        }

        /// <summary>
        /// Creates a bus trip, with only the token-decryption check.
        /// </summary>
        [HttpPost]
        public IActionResult PostBusTrips()
        {
            try
            {
                string accessToken = (string)Request.Headers["AccessToken"];
                string aToken = (string)Request.Headers["AToken"];
                AccessToken? ath = Utility.DecryptHexAccessToken(accessToken, aToken);
                if (ath == null) return Unauthorized();
                string table = "BusTrips";

                var response = Utility.PostOdataEntity(Request, table);
                if (response.StatusCode != HttpStatusCode.OK)
                {
                    return BadRequest();
                }

                var responseObject = JsonConvert.DeserializeObject<ODataResponse<BusTrips>>(response.Content);

                return Ok(responseObject);
            }
            catch (Exception)
            {
                return BadRequest();
            }
        }

        /// <summary>
        /// Queries bus trips for superadmin only, in the same way as the bus route query: the
        /// upstream call is made first, then other roles are refused.
        /// </summary>
        [HttpGet]
        public JsonResult BusTrips()
        {
            try
            {
                var decryptedAccessToken = GetDecryptedAccessToken();
                if (decryptedAccessToken.IsNullOrEmpty()) return NotAllowedResponse();
                var response = Utility.QueryOdata(Request, "BusTrips");
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    var responseObject = JsonConvert.DeserializeObject<ODataResponse<BusTrips>>(response.Content);
                    if (decryptedAccessToken.Role != "superadmin")
                    {
                        return NotAllowedResponse();
                    }

                    var jo = JObject.Parse(response.Content);
                    if (jo["@odata.count"] != null) responseObject.count = Convert.ToInt64(jo["@odata.count"]);
                    // The superadmin reply carries every upstream row, with the count copied from
                    // "@odata.count" when present.
                    return responseObject.ToJsonResult();
                }

                var errorMessage = response.Serialize();
                return InternalServerErrorResponse(errorMessage);
            }
            catch (Exception e)
            {
                return InternalServerErrorResponse(e.GetExceptionDetails());
            }
        }

        /// <summary>
        /// Updates a bus trip. Only superadmin may do this, and other roles get the not-allowed
        /// reply, not 401.
        /// </summary>
        [HttpPatch]
        public IActionResult BusTrips(int key, [FromBody] object entity)
        {
            try
            {
                string accessToken = (string)Request.Headers["AccessToken"];
                string aToken = (string)Request.Headers["AToken"];
                AccessToken? ath = Utility.DecryptHexAccessToken(accessToken, aToken);
                if (ath == null) return Unauthorized();
                if (ath.Role != "superadmin") return NotAllowedResponse();
                var response = Utility.PatchOdataEntity(Request, "BusTrips",entity);
                if (response.StatusCode == HttpStatusCode.NoContent)
                {
                    
                    return NoContent();
                }

                return BadRequest();
            }
            catch (Exception)
            {
                return BadRequest();
            }
        }

        /// <summary>
        /// Deletes a bus trip. Only superadmin may do this, and only a 204 upstream answer returns
        /// 204 to the caller.
        /// </summary>
        [HttpDelete]
        public IActionResult DeleteBusTrips([FromBody] object entity)
        {
            try
            {
                string accessToken = (string)Request.Headers["AccessToken"];
                string aToken = (string)Request.Headers["AToken"];
                AccessToken? ath = Utility.DecryptHexAccessToken(accessToken, aToken);
                if (ath == null) return Unauthorized();
                if (ath.Role != "superadmin") return NotAllowedResponse();
                var response = Utility.DeleteOdataEntity(Request, "BusTrips",entity.Serialize());
                if (response.StatusCode == HttpStatusCode.NoContent)
                {
                    
                    return NoContent();
                }

                return BadRequest();
            }
            catch (Exception)
            {
                return BadRequest();
            }
        }

        /// <summary>
        /// Creates a bus station, with only the token-decryption check. The upstream body is
        /// returned as an OData wrapper of stations.
        /// </summary>
        [HttpPost]
        public IActionResult PostBusStations()
        {
            try
            {
                string accessToken = (string)Request.Headers["AccessToken"];
                string aToken = (string)Request.Headers["AToken"];
                AccessToken? ath = Utility.DecryptHexAccessToken(accessToken, aToken);
                if (ath == null) return Unauthorized();
                string table = "BusStations";

                var response = Utility.PostOdataEntity(Request, table);
                // As with the other creates, only a 200 upstream status is accepted, and anything
                // else returns 400.
                if (response.StatusCode != HttpStatusCode.OK)
                {
                    return BadRequest();
                }

                var responseObject = JsonConvert.DeserializeObject<ODataResponse<BusStations>>(response.Content);

                return Ok(responseObject);
            }
            catch (Exception)
            {
                return BadRequest();
            }
        }
    }
}
