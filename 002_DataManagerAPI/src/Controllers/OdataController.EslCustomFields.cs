/*
 * Serves read-only OData-style GET actions that each forward the incoming request's query to one
 * upstream entity set, then narrow the rows to the caller's company before returning them. Every
 * action follows the same order: decrypt the access token and refuse the call if it comes back
 * null or empty, send the query through Request.QueryOdata, and on HTTP 200 deserialize the body
 * into a typed ODataResponse. Callers whose role is not "superadmin" then have the value list
 * filtered, using either a field on the row or ID lists read from _retailCamControlPanelContext.
 * Finally the @odata.count is copied from the raw JSON and the result is returned. A non-200
 * upstream status or any exception becomes an internal-server-error result carrying the details.
 */
using DataManagerAPI.Databases.RetailCamControlPanel;
using DataManagerAPI.Helpers;
using DataManagerAPI.ViewModels;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Net;
using RestSharp;

namespace DataManagerAPI.Controllers
{
    public partial class OdataController : ControllerBase
    {
        /// <summary>
        /// Returns verification study reports, keeping for non-superadmin callers only reports
        /// whose camera sits in a non-deleted branch of the caller's company and already has a
        /// report row in the local table.
        /// </summary>
        [HttpGet()]
        public JsonResult FfverificationStudyReports()
        {
            JsonResult jsonResult;
            try
            {

                // The token must be read before anything else, because its CompanyID, CompanyCode
                // and Role drive every filter below; when the helper reports it null or empty, the
                // call ends with NotAllowedResponse and no upstream request is made.
                var decryptedAccessToken = GetDecryptedAccessToken();
                if (decryptedAccessToken.IsNullOrEmpty())
                {
                    return jsonResult = NotAllowedResponse();
                }

                // The entity set name passed here selects the upstream resource, and the request's
                // own query options travel with it, so paging, $filter and $count from the client
                // apply upstream, before the company filter below.
                var restResponse = Request.QueryOdata("FfverificationStudyReports");
                if (restResponse.StatusCode == HttpStatusCode.OK)
                {

                    // Branches flagged IsDeleted are left out, so cameras under a deleted branch
                    // drop out of every list derived from this one.
                    var accessibleBranchIdList = _retailCamControlPanelContext.Ffbranches.Where(w => w.CompanyId == decryptedAccessToken.CompanyID && w.IsDeleted == false).Select(s => s.Id).ToList();

                    // For example, with branches 10 and 11 accessible and cameras 100 in branch 10
                    // and 101 in branch 11, this list is [100, 101].
                    var accessibleCounterIdList = _retailCamControlPanelContext.Ffcameras.Where(w => accessibleBranchIdList.Contains(w.BranchId)).Select(s => s.Id).ToList();


                    var ODataResponse1 = JsonConvert.DeserializeObject<ODataResponse<FfverificationStudyReports>>(restResponse.Content);
          

                    // Narrows the camera list to cameras that have at least one local report row;
                    // continuing the example, if only camera 100 has reports the list becomes
                    // [100], possibly with repeats. These lists are queried before the role check,
                    // so they are also built for superadmin callers.
                    var accessibleIdList = _retailCamControlPanelContext.FfverificationStudyReports.Where(w => accessibleCounterIdList.Contains(w.FfcameraId)).Select(s => s.FfcameraId).ToList();

                    // The role test is an exact, case-sensitive string comparison, so a role of
                    // "SuperAdmin" is filtered like any other role.
                    if (decryptedAccessToken.Role != "superadmin")
                    {
                        // Runs in memory on the deserialized rows; in the example an upstream row
                        // for camera 101 is dropped even though the camera belongs to the caller's
                        // company, because it has no local report row.
                        var filteredList = ODataResponse1.value.Where(w => accessibleIdList.Contains(w.FfcameraId)).ToList();

                        ODataResponse1.value = filteredList;
                    }

                    // The same content is parsed a second time as a JObject so that the
                    // "@odata.count" key can be read by name.
                    var ODataResponse2 = JObject.Parse(restResponse.Content);
                    if (ODataResponse2["@odata.count"] != null)
                    {
                        // The count is the value the upstream reported, taken after filtering but
                        // not recomputed from the filtered value list; when the key is absent,
                        // count keeps whatever deserialization left in it.
                        ODataResponse1.count = Convert.ToInt64(ODataResponse2["@odata.count"]);
                    }

                    return jsonResult = ODataResponse1.ToJsonResult();
                }
                else
                {

                    // The upstream response is serialized into the error body, so the caller sees
                    // the upstream status and content wrapped in a 500-style result.
                    var errorDetails = restResponse.Serialize(false);
                    return jsonResult = InternalServerErrorResponse(errorDetails);
                }

            }
            catch (Exception ex)
            {
                // Any exception, including failures in deserialization, in the database queries or
                // in Convert.ToInt64 on an unexpected count token, ends up here and is returned as
                // an error result.
                var errorDetails = ex.GetExceptionDetails();
                return jsonResult = InternalServerErrorResponse(errorDetails);
            }
        }
        /// <summary>
        /// Returns environment constraints; for non-superadmin callers only rows whose Serial
        /// matches the serial of a camera carrying the caller's CompanyCode are kept.
        /// </summary>
        [HttpGet()]
        public JsonResult CounterEnvironmentConstraints()
        {
            JsonResult jsonResult;
            try
            {

                var decryptedAccessToken = GetDecryptedAccessToken();
                if (decryptedAccessToken.IsNullOrEmpty())
                {
                    return jsonResult = NotAllowedResponse();
                }

                var restResponse = Request.QueryOdata("CounterEnvironmentConstraints");
                if (restResponse.StatusCode == HttpStatusCode.OK)
                {
                    var ODataResponse1 = JsonConvert.DeserializeObject<ODataResponse<CounterEnvironmentConstraints>>(restResponse.Content);

                    // Matching is by camera Serial, not by camera Id, and uses CompanyCode rather
                    // than CompanyID; branch deletion is not considered here.
                    var accessibleIdList = _retailCamControlPanelContext.Ffcameras.
                        Where(w => w.CompanyCode == decryptedAccessToken.CompanyCode).
                        Select(s => s.Serial).ToList();

                    if (decryptedAccessToken.Role != "superadmin")
                    {
                        // A row whose Serial is null or matches no camera of the company is
                        // removed.
                        var filteredList = ODataResponse1.value.Where(w => accessibleIdList.Contains(w.Serial)).ToList();

                        ODataResponse1.value = filteredList;
                    }

                    var ODataResponse2 = JObject.Parse(restResponse.Content);
                    if (ODataResponse2["@odata.count"] != null)
                    {
                        ODataResponse1.count = Convert.ToInt64(ODataResponse2["@odata.count"]);
                    }


                    return jsonResult = ODataResponse1.ToJsonResult();
                }
                else
                {

                    var errorDetails = restResponse.Serialize(false);
                    return jsonResult = InternalServerErrorResponse(errorDetails);
                }

            }
            catch (Exception ex)
            {
                var errorDetails = ex.GetExceptionDetails();
                return jsonResult = InternalServerErrorResponse(errorDetails);
            }
        }

        /// <summary>
        /// Returns camera health rows; the company check reads CompanyCode straight from each
        /// upstream row, so no database lookup is needed.
        /// </summary>
        [HttpGet()]
        public JsonResult FFCounterCameraHCs()
        {
            JsonResult jsonResult;
            try
            {

                var decryptedAccessToken = GetDecryptedAccessToken();
                if (decryptedAccessToken.IsNullOrEmpty())
                {
                    return jsonResult = NotAllowedResponse();
                }

                // The upstream entity set is "FfcounterCameraHcs", which differs in casing from
                // the action name.
                var restResponse = Request.QueryOdata("FfcounterCameraHcs");
                if (restResponse.StatusCode == HttpStatusCode.OK)
                {
                    var ODataResponse1 = JsonConvert.DeserializeObject<ODataResponse<FfcounterCameraHcs>>(restResponse.Content);

                    if (decryptedAccessToken.Role != "superadmin")
                    {
                        
                        // Rows are kept only when their CompanyCode equals the token's CompanyCode
                        // exactly, so rows with a null or differently cased code are dropped.
                        var filteredList = ODataResponse1.value.Where(w => decryptedAccessToken.CompanyCode == w.CompanyCode).ToList();

                        ODataResponse1.value = filteredList;
                    }

                    var ODataResponse2 = JObject.Parse(restResponse.Content);
                    if (ODataResponse2["@odata.count"] != null)
                    {
                        ODataResponse1.count = Convert.ToInt64(ODataResponse2["@odata.count"]);
                    }

                    return jsonResult = ODataResponse1.ToJsonResult();
                }
                else
                {

                    var errorDetails = restResponse.Serialize(false);
                    return jsonResult = InternalServerErrorResponse(errorDetails);
                }

            }
            catch (Exception ex)
            {
                var errorDetails = ex.GetExceptionDetails();
                return jsonResult = InternalServerErrorResponse(errorDetails);
            }
        }


        /// <summary>
        /// Returns training logs; apart from the token check, no company or role filter is applied,
        /// so every row the upstream returns is passed through.
        /// </summary>
        [HttpGet()]
        public JsonResult PrecountTrainLogs()
        {
            try
            {
                DataManagerAPI.ViewModels.AccessToken decryptedAccessToken = GetDecryptedAccessToken();
                if (decryptedAccessToken.IsNullOrEmpty())
                {
                    return NotAllowedResponse();
                }

                var restResponse = Request.QueryOdata("PrecountTrainLogs");
                if (restResponse.StatusCode == HttpStatusCode.OK)
                {
                    var ODataResponse1 = JsonConvert.DeserializeObject<ODataResponse<PrecountTrainLogs>>(restResponse.Content);
          

                    // The count handling matches the other actions: the upstream value is copied
                    // when present.
                    var ODataResponse2 = JObject.Parse(restResponse.Content);
                    if (ODataResponse2["@odata.count"] != null)
                    {
                        ODataResponse1.count = Convert.ToInt64(ODataResponse2["@odata.count"]);
                    }




                    return ODataResponse1.ToJsonResult();
                }
                else
                {

                    var errorDetails = restResponse.Serialize(false);
                    return InternalServerErrorResponse(errorDetails);
                }

            }
            catch (Exception ex)
            {
                var errorDetails = ex.GetExceptionDetails();
                return InternalServerErrorResponse(errorDetails);
            }
        }



        /// <summary>
        /// Returns items from the upstream set unchanged for any caller with a non-empty token; no
        /// role or company filtering is applied.
        /// </summary>
        [HttpGet()]
        public JsonResult PulsarItems()
        {
            try
            {

                var decryptedAccessToken = GetDecryptedAccessToken();
                if (decryptedAccessToken.IsNullOrEmpty())
                {
                    return NotAllowedResponse();
                }

                var restResponse = Request.QueryOdata("PulsarItems");
                if (restResponse.StatusCode == HttpStatusCode.OK)
                {
                    var ODataResponse1 = JsonConvert.DeserializeObject<ODataResponse<PulsarItems>>(restResponse.Content);


                    var ODataResponse2 = JObject.Parse(restResponse.Content);

                    if (ODataResponse2["@odata.count"] != null)
                    {
                        ODataResponse1.count = Convert.ToInt64(ODataResponse2["@odata.count"]);
                    }



                    return ODataResponse1.ToJsonResult();
                }
                else
                {

                    var errorDetails = restResponse.Serialize(false);
                    return InternalServerErrorResponse(errorDetails);
                }

            }
            catch (Exception ex)
            {
                var errorDetails = ex.GetExceptionDetails();
                return InternalServerErrorResponse(errorDetails);
            }
        }


        /// <summary>
        /// Returns allocation history rows for any caller with a non-empty token, with the upstream
        /// rows and count passed through as received.
        /// </summary>
        [HttpGet()]
        public JsonResult AllCounterAllocationHistories()
        {
            try
            {

               

                var decryptedAccessToken = GetDecryptedAccessToken();
                if (decryptedAccessToken.IsNullOrEmpty())
                {
                    return NotAllowedResponse();
                }

                var restResponse = Request.QueryOdata("AllCounterAllocationHistories");
                if (restResponse.StatusCode == HttpStatusCode.OK)
                {
                    var ODataResponse1 = JsonConvert.DeserializeObject<ODataResponse<AllCounterAllocationHistories>>(restResponse.Content);


                    var ODataResponse2 = JObject.Parse(restResponse.Content);
                    if (ODataResponse2["@odata.count"] != null)
                    {
                        ODataResponse1.count = Convert.ToInt64(ODataResponse2["@odata.count"]);
                    }

                   



                    return ODataResponse1.ToJsonResult();
                }
                else
                {

                    var errorDetails = restResponse.Serialize(false);
                    return InternalServerErrorResponse(errorDetails);
                }

            }
            catch (Exception ex)
            {
                var errorDetails = ex.GetExceptionDetails();
                return InternalServerErrorResponse(errorDetails);
            }
        }

        /// <summary>
        /// Returns email server settings; non-superadmin callers see only rows whose CompanyId
        /// equals the token's CompanyID.
        /// </summary>
        [HttpGet()]
        public JsonResult CompanyEmailOutpostServers()
        {
            JsonResult jsonResult;
            try
            {

                var decryptedAccessToken = GetDecryptedAccessToken();
                if (decryptedAccessToken.IsNullOrEmpty())
                {
                    return jsonResult = NotAllowedResponse();
                }

                var restResponse = Request.QueryOdata("CompanyEmailOutpostServers");
                if (restResponse.StatusCode == HttpStatusCode.OK)
                {
                    var ODataResponse1 = JsonConvert.DeserializeObject<ODataResponse<CompanyEmailOutpostServers>>(restResponse.Content);

                    if (decryptedAccessToken.Role != "superadmin")
                    {
                        // The filter compares an ID on the row itself, so no database lookup is
                        // needed for this set.
                        var filteredList = ODataResponse1.value.Where(w =>  w.CompanyId == decryptedAccessToken.CompanyID).ToList();

                        ODataResponse1.value = filteredList;
                    }

                    var ODataResponse2 = JObject.Parse(restResponse.Content);
                    if (ODataResponse2["@odata.count"] != null)
                    {
                        ODataResponse1.count = Convert.ToInt64(ODataResponse2["@odata.count"]);
                    }

                    return jsonResult = ODataResponse1.ToJsonResult();
                }
                else
                {

                    var errorDetails = restResponse.Serialize(false);
                    return jsonResult = InternalServerErrorResponse(errorDetails);
                }

            }
            catch (Exception ex)
            {
                var errorDetails = ex.GetExceptionDetails();
                return jsonResult = InternalServerErrorResponse(errorDetails);
            }
        }

        /// <summary>
        /// Returns custom field definitions, filtered for non-superadmin callers by the row's
        /// CompanyId against the token's CompanyID.
        /// </summary>
        [HttpGet()]
        public JsonResult EslCustomFields()
        {
            JsonResult jsonResult;
            try
            {

                var decryptedAccessToken = GetDecryptedAccessToken();
                if (decryptedAccessToken.IsNullOrEmpty())
                {
                    return jsonResult = NotAllowedResponse();
                }

                var restResponse = Request.QueryOdata("EslCustomFields");
                if (restResponse.StatusCode == HttpStatusCode.OK)
                {
                    var ODataResponse1 = JsonConvert.DeserializeObject<ODataResponse<EslCustomFields>>(restResponse.Content);

                    if (decryptedAccessToken.Role != "superadmin")
                    {
                        // The same CompanyId rule decides the accessible field IDs used by the two
                        // actions below, so the three actions agree on which fields a company
                        // owns.
                        var filteredList = ODataResponse1.value.Where(w => w.CompanyId == decryptedAccessToken.CompanyID).ToList();

                        ODataResponse1.value = filteredList;
                    }

                    var ODataResponse2 = JObject.Parse(restResponse.Content);
                    if (ODataResponse2["@odata.count"] != null)
                    {
                        ODataResponse1.count = Convert.ToInt64(ODataResponse2["@odata.count"]);
                    }

                    return jsonResult = ODataResponse1.ToJsonResult();
                }
                else
                {

                    var errorDetails = restResponse.Serialize(false);
                    return jsonResult = InternalServerErrorResponse(errorDetails);
                }

            }
            catch (Exception ex)
            {
                var errorDetails = ex.GetExceptionDetails();
                return jsonResult = InternalServerErrorResponse(errorDetails);
            }
        }
        /// <summary>
        /// Returns values of custom fields, keeping for non-superadmin callers only values whose
        /// EslCustomFieldId belongs to a field owned by the caller's company.
        /// </summary>
        [HttpGet()]
        public JsonResult EslCustomFieldValues()
        {
            JsonResult jsonResult;
            try
            {

                var decryptedAccessToken = GetDecryptedAccessToken();
                if (decryptedAccessToken.IsNullOrEmpty())
                {
                    return jsonResult = NotAllowedResponse();
                }

                var restResponse = Request.QueryOdata("EslCustomFieldValues");
                if (restResponse.StatusCode == HttpStatusCode.OK)
                {
                    var ODataResponse1 = JsonConvert.DeserializeObject<ODataResponse<EslCustomFieldValues>>(restResponse.Content);

                    // Loads the company's field IDs from the local table rather than from the
                    // upstream set; for example, if company 7 owns fields 3 and 5, only values
                    // pointing at field 3 or 5 survive the filter.
                    var accessibleIdList = _retailCamControlPanelContext.EslCustomFields
                        .Where(w => w.CompanyId == decryptedAccessToken.CompanyID)
                        .Select(s => s.Id)
                        .ToList();

                    if (decryptedAccessToken.Role != "superadmin")
                    {
                        // A value pointing at a field that exists upstream but not in the local
                        // table is dropped.
                        var filteredList = ODataResponse1.value.Where(w => accessibleIdList.Contains(w.EslCustomFieldId)).ToList();

                        ODataResponse1.value = filteredList;
                    }

                    var ODataResponse2 = JObject.Parse(restResponse.Content);
                    if (ODataResponse2["@odata.count"] != null)
                    {
                        ODataResponse1.count = Convert.ToInt64(ODataResponse2["@odata.count"]);
                    }

                    return jsonResult = ODataResponse1.ToJsonResult();
                }
                else
                {

                    var errorDetails = restResponse.Serialize(false);
                    return jsonResult = InternalServerErrorResponse(errorDetails);
                }

            }
            catch (Exception ex)
            {
                var errorDetails = ex.GetExceptionDetails();
                return jsonResult = InternalServerErrorResponse(errorDetails);
            }
        }

        /// <summary>
        /// Returns links between custom fields and templates, filtered the same way as the field
        /// values: by the owning company of the linked field.
        /// </summary>
        [HttpGet()]
        public JsonResult EslCustomFieldTemplateLinks()
        {
            JsonResult jsonResult;
            try
            {

                var decryptedAccessToken = GetDecryptedAccessToken();
                if (decryptedAccessToken.IsNullOrEmpty())
                {
                    return jsonResult = NotAllowedResponse();
                }

                var restResponse = Request.QueryOdata("EslCustomFieldTemplateLinks");
                if (restResponse.StatusCode == HttpStatusCode.OK)
                {
                    var ODataResponse1 = JsonConvert.DeserializeObject<ODataResponse<EslCustomFieldTemplateLinks>>(restResponse.Content);

                    // The lookup is identical to the one used for field values, so changing field
                    // ownership rules means changing both places.
                    var accessibleIdList = _retailCamControlPanelContext.EslCustomFields
                        .Where(w => w.CompanyId == decryptedAccessToken.CompanyID)
                        .Select(s => s.Id)
                        .ToList();

                    if (decryptedAccessToken.Role != "superadmin")
                    {
                        // Only the field side of each link is checked; the template side plays no
                        // part in access.
                        var filteredList = ODataResponse1.value.Where(w => accessibleIdList.Contains(w.EslCustomFieldId)).ToList();

                        ODataResponse1.value = filteredList;
                    }

                    var ODataResponse2 = JObject.Parse(restResponse.Content);
                    if (ODataResponse2["@odata.count"] != null)
                    {
                        ODataResponse1.count = Convert.ToInt64(ODataResponse2["@odata.count"]);
                    }

                    return jsonResult = ODataResponse1.ToJsonResult();
                }
                else
                {

                    var errorDetails = restResponse.Serialize(false);
                    return jsonResult = InternalServerErrorResponse(errorDetails);
                }

            }
            catch (Exception ex)
            {
                var errorDetails = ex.GetExceptionDetails();
                return jsonResult = InternalServerErrorResponse(errorDetails);
            }
        }

    }
}
