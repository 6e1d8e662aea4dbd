/*
 * Exposes read, create, update and delete endpoints for bus stations, bus trip station links,
 * branch operating hours, areas, server areas and area group types. Each endpoint hands the call
 * to the OData helpers in Utility and reshapes the reply. Readers decrypt the caller's token with
 * GetDecryptedAccessToken, run the query and deserialize the JSON into ODataResponse<T>. They then
 * either refuse the caller or trim the rows to the caller's company using tables in
 * _retailCamControlPanelContext, and finally copy "@odata.count" from the raw JSON into count.
 * Writers decrypt the AccessToken and AToken headers and check the role, plus company ownership
 * through HasAccessibleEntityId for operating hours and areas, then map the upstream status to 204
 * or 400. Wherever the role is tested, the exact string "superadmin" is the value that passes
 * without company limits.
 */
using Microsoft.AspNetCore.Mvc;
using System;
using System.Linq;
using System.Net;
using DataManagerAPI.Databases.RetailCamControlPanel;
using DataManagerAPI.Helpers;
using DataManagerAPI.ViewModels;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;

namespace DataManagerAPI.Controllers
{
    public partial class OdataController : ControllerBase
    {
        /// <summary>
        /// Only a token whose Role is exactly "superadmin" gets rows back. Any other non-empty
        /// token is answered with NotAllowedResponse, but only after the upstream query has already
        /// run and returned OK. A non-OK upstream status becomes an internal server error whatever
        /// the caller's role.
        /// </summary>
        [HttpGet]
        public JsonResult BusStations()
        {
            try
            {
               
                // An empty result from GetDecryptedAccessToken stops the request here, before any
                // upstream OData call is made.
                var acstoken = GetDecryptedAccessToken();
                if (acstoken.IsNullOrEmpty())
                {
                    return NotAllowedResponse();
                }
                var response = Utility.QueryOdata(Request, "BusStations");
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    var result = JsonConvert.DeserializeObject<ODataResponse<BusStations>>(response.Content);
         
                    if (acstoken.Role != "superadmin")
                    {
                        return NotAllowedResponse();
                     }
                    // The count is taken from a second, untyped parse of the same body. For
                    // example, {"@odata.count": 42, "value": [...]} sets count to 42. When the key
                    // is absent, for instance because the query did not ask for a count, count
                    // keeps whatever the typed deserialization left in it.
                    var jObject = JObject.Parse(response.Content);
                    if (jObject["@odata.count"] != null)
                    {
                        // Convert.ToInt64 works on the JToken directly because JToken supports
                        // IConvertible; a non-numeric count throws and ends in the catch below.
                        result.count = Convert.ToInt64(jObject["@odata.count"]);
                    }
                    return result.ToJsonResult();
                }
                // The whole upstream response object is serialized into the error reply, not just
                // its body text.
                var responseContent = response.Serialize();
                return InternalServerErrorResponse(responseContent);

            }
            catch(Exception ex)
            {
                // Any exception in the steps above, including malformed JSON in either parse,
                // becomes an internal server error carrying the exception details rather than a
                // 400.
                return InternalServerErrorResponse(ex.GetExceptionDetails());
            }
            
        }

        /// <summary>
        /// Patch path. Both headers feed DecryptHexAccessToken with an empty third argument, and a
        /// null token or any role other than "superadmin" gives 401. Only a 204 from
        /// PatchOdataEntity is passed through as 204; every other upstream status, 200 included,
        /// becomes 400.
        /// </summary>
        [HttpPatch]
        public IActionResult BusStations(int key, [FromBody] object entity)
        {try{
              // Casting the header's StringValues to string yields null when the header is
              // missing, so an absent header reaches the decryptor as null rather than failing
              // here.
              var accessToken = (string) Request.Headers["AccessToken"];
              var atoken = (string) Request.Headers["AToken"];
              var token = Utility.DecryptHexAccessToken(accessToken,atoken,"");
              if (token == null)
              {
                    return   Unauthorized();
              }
            if (token.Role != "superadmin")
            {
                return   Unauthorized();
            }
            var response = Utility.PatchOdataEntity(Request, "BusStations", entity);

            return response.StatusCode != HttpStatusCode.NoContent ? BadRequest() : NoContent();
        }catch(Exception e)
        {return   BadRequest();}
}
/// <summary>
/// The body is serialized back to text and handed to DeleteOdataEntity. Token, role and status
/// handling match the patch above, so only an upstream 204 becomes 204.
/// </summary>
[HttpDelete]
        public IActionResult DeleteBusStations([FromBody] object entity)
        {try{
               var accessToken = (string) Request.Headers["AccessToken"];
               var atoken = (string) Request.Headers["AToken"];
               var token = Utility.DecryptHexAccessToken(accessToken,atoken,"");
               if (token == null)
               {
                    return   Unauthorized();
               }
            if (token.Role != "superadmin")
            {
                return   Unauthorized();
            }
            var response = Utility.DeleteOdataEntity(Request, "BusStations", entity.Serialize());
            return response.StatusCode != HttpStatusCode.NoContent ? BadRequest() : NoContent();
        }catch(Exception e)
        {return   BadRequest();}
}

/// <summary>
/// Creation needs only a token that decrypts to a non-null value; no role or company test follows.
/// Only a 200 from PostOdataEntity counts as success, so an upstream 201 gives 400. On 200 the body
/// is deserialized as ODataResponse&lt;BusTripStationLinks&gt; and returned through Ok.
/// </summary>
[HttpPost]
        public IActionResult PostBusTripStationLinks()
        {
            try
            {
                var accessToken = (string) Request.Headers["AccessToken"];
                var atoken = (string) Request.Headers["AToken"];
                var token = Utility.DecryptHexAccessToken(accessToken, atoken, "");
                if (token == null)
                {
                    return Unauthorized();
                }

                const string entityName = "BusTripStationLinks";
                var response = Utility.PostOdataEntity(Request, entityName);
                if (response.StatusCode != HttpStatusCode.OK) return BadRequest();

                var result =
                    JsonConvert.DeserializeObject<ODataResponse<BusTripStationLinks>>(response.Content);
                
                return Ok(result);
            }
            catch (Exception e)
            {
                return   BadRequest();
            }
        }
             /// <summary>
             /// Same flow as the BusStations reader: non-superadmin callers are refused after a
             /// successful upstream query. Superadmin callers receive every returned row, with
             /// count copied from the raw JSON.
             /// </summary>
             [HttpGet]
        public JsonResult BusTripStationLinks()
        {
            try
            {
               
                var acstoken = GetDecryptedAccessToken();
                if (acstoken.IsNullOrEmpty())
                {
                    return NotAllowedResponse();
                }
                var response = Utility.QueryOdata(Request, "BusTripStationLinks");
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    var result = JsonConvert.DeserializeObject<ODataResponse<BusTripStationLinks>>(response.Content);
         
                    if (acstoken.Role != "superadmin")
                    {
                        return NotAllowedResponse();
                     }
                    var jObject = JObject.Parse(response.Content);
                    if (jObject["@odata.count"] != null)
                    {
                        result.count = Convert.ToInt64(jObject["@odata.count"]);
                    }
                    return result.ToJsonResult();
                }
                var responseContent = response.Serialize();
                return InternalServerErrorResponse(responseContent);

            }
            catch(Exception ex)
            {
                return InternalServerErrorResponse(ex.GetExceptionDetails());
            }
            
        }

        /// <summary>
        /// Same checks and 204-or-400 mapping as the BusStations patch, aimed at the
        /// BusTripStationLinks entity set.
        /// </summary>
        [HttpPatch]
        public IActionResult BusTripStationLinks(int key, [FromBody] object entity)
        {try{
              var accessToken = (string) Request.Headers["AccessToken"];
              var atoken = (string) Request.Headers["AToken"];
              var token = Utility.DecryptHexAccessToken(accessToken,atoken,"");
              if (token == null)
              {
                    return   Unauthorized();
              }
            if (token.Role != "superadmin")
            {
                return   Unauthorized();
            }
            var response = Utility.PatchOdataEntity(Request, "BusTripStationLinks", entity);

            return response.StatusCode != HttpStatusCode.NoContent ? BadRequest() : NoContent();
        }catch(Exception e)
        {return   BadRequest();}
}
/// <summary>
/// Same checks and 204-or-400 mapping as the BusStations delete, aimed at the BusTripStationLinks
/// entity set.
/// </summary>
[HttpDelete]
        public IActionResult DeleteBusTripStationLinks([FromBody] object entity)
        {try{
               var accessToken = (string) Request.Headers["AccessToken"];
               var atoken = (string) Request.Headers["AToken"];
               var token = Utility.DecryptHexAccessToken(accessToken,atoken,"");
               if (token == null)
               {
                    return   Unauthorized();
               }
            if (token.Role != "superadmin")
            {
                return   Unauthorized();
            }
            var response = Utility.DeleteOdataEntity(Request, "BusTripStationLinks", entity.Serialize());
            return response.StatusCode != HttpStatusCode.NoContent ? BadRequest() : NoContent();
        }catch(Exception e)
        {return   BadRequest();}
}
        /// <summary>
        /// Ownership runs through two tables: the caller's company owns branches, and each
        /// operating-hour row belongs to a branch. Both database lists below are built for every
        /// caller, even though only non-superadmin callers use them to filter.
        /// </summary>
        [HttpGet]
        public IActionResult GetFfbranchOperatingHours()
        {
            try
            {
               
                var acstoken = GetDecryptedAccessToken();
                if (acstoken.IsNullOrEmpty())
                {
                    return NotAllowedResponse();
                }
                var response = Utility.QueryOdata(Request, "FfbranchOperatingHours");
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    var result = JsonConvert.DeserializeObject<ODataResponse<FfbranchOperatingHours>>(response.Content);
                    

                    var accessibleIdList = result.value.Select(s => s.Id).ToList();

                    // ToList materializes the branch ids so the next query tests membership
                    // against a fixed list of values.
                    var accessibleBranchIdList =  _retailCamControlPanelContext.Ffbranches
                        .Where(s=>s.CompanyId==acstoken.CompanyID)
                        .Select(s => s.Id)
                        .ToList();

                    // Picks the operating-hour ids whose BranchId is one of those branches.
                    // Example: company 7 owns branches 3 and 5, and rows 10 (branch 3) and 11
                    // (branch 9) exist, so the list is [10].
                    var accessibleIdList2 = _retailCamControlPanelContext.FfbranchOperatingHours
                        .Where(w => accessibleBranchIdList.Contains(w.BranchId)).Select(s=>s.Id)
                        .ToList();

                   
  
                    if (acstoken.Role != "superadmin")
                    {
                        // Keeps only returned rows whose Id is in that list, so with the example a
                        // response of rows 10 and 11 shrinks to row 10. count is still copied from
                        // the upstream JSON afterwards, so it can exceed the number of rows left
                        // in value.
                        var filteredList = result.value.Where(w =>accessibleIdList2.Contains(w.Id )).ToList();
                        result.value = filteredList;
                     }
                    var jObject = JObject.Parse(response.Content);
                    if (jObject["@odata.count"] != null)
                    {
                        result.count = Convert.ToInt64(jObject["@odata.count"]);
                    }
                    return result.ToJsonResult();
                }
                var responseContent = response.Serialize();
                return InternalServerErrorResponse(responseContent);

            }
            catch(Exception ex)
            {
                return InternalServerErrorResponse(ex.GetExceptionDetails());
            }
            
        }

    
        /// <summary>
        /// Creation needs only a non-null decrypted token. Only an upstream 200 is treated as
        /// success, and its body is returned as ODataResponse&lt;FfbranchOperatingHours&gt;.
        /// </summary>
        [HttpPost]
        public IActionResult PostFfbranchOperatingHours()
        {
            try
            {
                var accessToken = (string) Request.Headers["AccessToken"];
                var atoken = (string) Request.Headers["AToken"];
                var token = Utility.DecryptHexAccessToken(accessToken, atoken, "");
                if (token == null)
                {
                    return Unauthorized();
                }

                const string entityName = "FfbranchOperatingHours";
                var response = Utility.PostOdataEntity(Request, entityName);
                if (response.StatusCode != HttpStatusCode.OK) return BadRequest();
                
                var result =
                    JsonConvert.DeserializeObject<ODataResponse<FfbranchOperatingHours>>(response.Content);
                
                return Ok(result);
            }
            catch (Exception e)
            {
                return   BadRequest();
            }
        }



        /// <summary>
        /// Unlike the bus station patch, there is no route key; what HasAccessibleEntityId checks
        /// is the body itself.
        /// </summary>
        [HttpPatch]
        public IActionResult UpdateFfbranchOperatingHours([FromBody]object entity)
        {
            try
            {
                var accessToken = (string) Request.Headers["AccessToken"];
                var atoken = (string) Request.Headers["AToken"];
                var token = Utility.DecryptHexAccessToken(accessToken, atoken, "");
                if (token == null)
                {
                    return Unauthorized();
                }
                // For non-superadmin callers, the allowed ids come from one database query. It
                // selects operating-hour rows whose BranchId belongs to a branch of the token's
                // CompanyID, fetches their Ids with ToList, then converts them to strings for
                // HasAccessibleEntityId to test against the body. The && short-circuits, so
                // superadmin callers never run the query.
                if (token.Role != "superadmin" && !HasAccessibleEntityId(_retailCamControlPanelContext.FfbranchOperatingHours.Where(w => _retailCamControlPanelContext.Ffbranches.Where(b => b.CompanyId == token.CompanyID).Select(b => b.Id).Contains(w.BranchId)).Select(s => s.Id).ToList().Select(s => s.ToString()), entity))
                {
                    return Unauthorized();
                }

                var response =
                    Utility.PatchOdataEntity(Request, "FfbranchOperatingHours", entity);
                
                // Only an upstream 204 is reported as 204; anything else, including 200, is
                // reported as 400.
                return response.StatusCode != HttpStatusCode.NoContent ? BadRequest() : NoContent();
            }
            catch (Exception e)
            {
                return   BadRequest();
            }
        }
         
        /// <summary>
        /// Uses the same ownership test as the update, built from the same
        /// branch-to-operating-hours query.
        /// </summary>
        [HttpDelete]
        public IActionResult DeleteFfbranchOperatingHours([FromBody] object entity)
        {
            try
            {
                var accessToken = (string)Request.Headers["AccessToken"];
                var atoken = (string)Request.Headers["AToken"];
                var token = Utility.DecryptHexAccessToken(accessToken, atoken, "");
                if (token == null)
                {
                    return Unauthorized();
                }
                if (token.Role != "superadmin" && !HasAccessibleEntityId(_retailCamControlPanelContext.FfbranchOperatingHours.Where(w => _retailCamControlPanelContext.Ffbranches.Where(b => b.CompanyId == token.CompanyID).Select(b => b.Id).Contains(w.BranchId)).Select(s => s.Id).ToList().Select(s => s.ToString()), entity))
                {
                    return Unauthorized();
                }
                // Ownership was checked on the body object, and that same body, serialized to
                // text, is what DeleteOdataEntity receives.
                var response = Utility.DeleteOdataEntity(Request,"FfbranchOperatingHours" , entity.Serialize());

                return response.StatusCode != HttpStatusCode.NoContent ? BadRequest() : NoContent();
            }
            catch (Exception e)
            {
                return   BadRequest();
            }
        }

        /// <summary>
        /// Creation needs only a non-null decrypted token. Only an upstream 200 counts as success,
        /// and its body is returned as ODataResponse&lt;Ffareas&gt;.
        /// </summary>
        [HttpPost]
        public IActionResult PostFfareas()
        {
            try
            {
                var accessToken = (string) Request.Headers["AccessToken"];
                var atoken = (string) Request.Headers["AToken"];
                var token = Utility.DecryptHexAccessToken(accessToken, atoken, "");
                if (token == null)
                {
                    return Unauthorized();
                }

                const string entityName = "Ffareas";
                var response = Utility.PostOdataEntity(Request, entityName);
                if (response.StatusCode != HttpStatusCode.OK) return BadRequest();
                
                var result =
                    JsonConvert.DeserializeObject<ODataResponse<Ffareas>>(response.Content);
                
                return Ok(result);
            }
            catch (Exception e)
            {
                return   BadRequest();
            }
        }



        /// <summary>
        /// Areas are owned through their BranchId, the same way as operating hours.
        /// </summary>
        [HttpPatch]
        public IActionResult UpdateFfareas([FromBody]object entity)
        {
            try
            {
                var accessToken = (string) Request.Headers["AccessToken"];
                var atoken = (string) Request.Headers["AToken"];
                var token = Utility.DecryptHexAccessToken(accessToken, atoken, "");
                if (token == null)
                {
                    return Unauthorized();
                }
                // Non-superadmin callers pass only when HasAccessibleEntityId accepts the body
                // against the string ids of areas in the token company's branches. Superadmin
                // callers skip the query entirely.
                if (token.Role != "superadmin" && !HasAccessibleEntityId(_retailCamControlPanelContext.Ffareas.Where(w => _retailCamControlPanelContext.Ffbranches.Where(b => b.CompanyId == token.CompanyID).Select(b => b.Id).Contains(w.BranchId)).Select(s => s.Id).ToList().Select(s => s.ToString()), entity))
                {
                    return Unauthorized();
                }

                var response =
                    Utility.PatchOdataEntity(Request, "Ffareas", entity);
                
                return response.StatusCode != HttpStatusCode.NoContent ? BadRequest() : NoContent();
            }
            catch (Exception e)
            {
                return   BadRequest();
            }
        }
         
        /// <summary>
        /// Uses the same area ownership test as the update, then maps only an upstream 204 to 204.
        /// </summary>
        [HttpDelete]
        public IActionResult DeleteFfareas([FromBody] object entity)
        {
            try
            {
                var accessToken = (string)Request.Headers["AccessToken"];
                var atoken = (string)Request.Headers["AToken"];
                var token = Utility.DecryptHexAccessToken(accessToken, atoken, "");
                if (token == null)
                {
                    return Unauthorized();
                }
                if (token.Role != "superadmin" && !HasAccessibleEntityId(_retailCamControlPanelContext.Ffareas.Where(w => _retailCamControlPanelContext.Ffbranches.Where(b => b.CompanyId == token.CompanyID).Select(b => b.Id).Contains(w.BranchId)).Select(s => s.Id).ToList().Select(s => s.ToString()), entity))
                {
                    return Unauthorized();
                }
                var response = Utility.DeleteOdataEntity(Request,"Ffareas" , entity.Serialize());

                return response.StatusCode != HttpStatusCode.NoContent ? BadRequest() : NoContent();
            }
            catch (Exception e)
            {
                return   BadRequest();
            }
        }

        [HttpGet]
        public JsonResult Ffareas()
        {
            try
            {
               
                var acstoken = GetDecryptedAccessToken();
                if (acstoken.IsNullOrEmpty())
                {
                    return NotAllowedResponse();
                }
                var response = Utility.QueryOdata(Request, "Ffareas");
                if (response.StatusCode == HttpStatusCode.OK)
                {   
                    var result = JsonConvert.DeserializeObject<ODataResponse<Ffareas>>(response.Content);
                
                     var accessibleIdList = _retailCamControlPanelContext.Ffbranches
                        .Where(w=>w.CompanyId==acstoken.CompanyID)
                        .Select(s => s.Id)
                        .ToList();
                    
                    if (acstoken.Role != "superadmin")
                    {
                        // Areas are filtered directly on BranchId, with no second table lookup.
                        // Example: the company owns branches [3, 5], so areas with BranchId 3 and
                        // 5 are kept and one with BranchId 9 is dropped.
                        var filteredList = result.value.Where(w => accessibleIdList.Contains(w.BranchId)).ToList();
                        result.value = filteredList;
                     }
                    var jObject = JObject.Parse(response.Content);
                    if (jObject["@odata.count"] != null)
                    {
                        result.count = Convert.ToInt64(jObject["@odata.count"]);
                    }
                    return result.ToJsonResult();
                }
                var responseContent = response.Serialize();
                return InternalServerErrorResponse(responseContent);

            }
            catch(Exception ex)
            {
                return InternalServerErrorResponse(ex.GetExceptionDetails());
            }
            
        }

        /// <summary>
        /// Scopes by CompanyCode rather than CompanyID. Branch membership is read from
        /// AllServerBranches, not Ffbranches.
        /// </summary>
        [HttpGet]
        public JsonResult AllServerAreas()
        {
            try
            {
                var acstoken = GetDecryptedAccessToken();
                if (acstoken.IsNullOrEmpty())
                {
                    return NotAllowedResponse();
                }

                var response = Utility.QueryOdata(Request, "AllServerAreas");
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    var result = JsonConvert.DeserializeObject<ODataResponse<AllServerAreas>>(response.Content);
                    var accessibleIdList = result.value.Select(s => s.BranchId).ToList();
                    // Lists the BranchId of every AllServerBranches row carrying the token's
                    // CompanyCode. A non-superadmin caller then keeps areas whose BranchId appears
                    // in that list.
                    var accessibleComapanyList = _retailCamControlPanelContext.AllServerBranches.Where(w=>w.CompanyCode==acstoken.CompanyCode).Select(s=>s.BranchId).ToList();
                        if (acstoken.Role != "superadmin")
                        {
                            var filteredList = result.value.Where(w => accessibleComapanyList.Contains(w.BranchId)).ToList();
                            result.value = filteredList;
                        }
                    var jObject = JObject.Parse(response.Content);
                    if (jObject["@odata.count"] != null)
                    {
                        result.count = Convert.ToInt64(jObject["@odata.count"]);
                    }

                    return result.ToJsonResult();
                }

                var responseContent = response.Serialize();
                return InternalServerErrorResponse(responseContent);
            }
            catch (Exception ex)
            {
                return InternalServerErrorResponse(ex.GetExceptionDetails());
            }
        }


        [HttpGet]
        public JsonResult AreaGroupTypes()
        {
            try
            {
                var acstoken = GetDecryptedAccessToken();
                if (acstoken.IsNullOrEmpty())
                {
                    return NotAllowedResponse();
                }

                var response = Utility.QueryOdata(Request, "AreaGroupTypes");
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    var result = JsonConvert.DeserializeObject<ODataResponse<AreaGroupTypes>>(response.Content);
                    var accessibleIdList = result.value.Select(s => s.CompanyId).ToList();
                    // Selecting CompanyId from rows already filtered on that same CompanyId yields
                    // either an empty list or the token's CompanyID repeated once per row, e.g.
                    // [7, 7, 7]. A non-superadmin caller therefore keeps its own company's rows
                    // only when the database holds at least one AreaGroupTypes row for that
                    // company. Otherwise the list is empty and every row is dropped.
                    var accessibleComapanyList = _retailCamControlPanelContext.AreaGroupTypes
                        .Where(w=>w.CompanyId==acstoken.CompanyID)
                        .Select(s=>s.CompanyId).ToList();
                        if (acstoken.Role != "superadmin")
                        {
                            var filteredList = result.value.Where(w => accessibleComapanyList.Contains(w.CompanyId)).ToList();
                            result.value = filteredList;
                        }
                    var jObject = JObject.Parse(response.Content);
                    if (jObject["@odata.count"] != null)
                    {
                        result.count = Convert.ToInt64(jObject["@odata.count"]);
                    }

                    return result.ToJsonResult();
                }

                // On failure this reader returns only the raw response body, while the other
                // readers serialize the whole response object.
                return InternalServerErrorResponse(response.Content);
            }
            catch (Exception ex)
            {
                return InternalServerErrorResponse(ex.GetExceptionDetails());
            }
        }
        
    }
}
