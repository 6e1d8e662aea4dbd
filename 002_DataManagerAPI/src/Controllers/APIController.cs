/*
 * Serves three anonymous GET endpoints that return a company's devices, areas and sites for one
 * server, read back from this data manager's own OData endpoints. Each action decrypts the
 * AccessToken header with the AToken header and answers 401 when the result is null or expired.
 * Otherwise it resolves the host address, gets a JWT from the account AuthorizeUser call and sends
 * RestSharp GET requests carrying the AToken and bearer headers. Queries are filtered by the
 * token's CompanyID and ServerGUID, and the results are projected into anonymous objects wrapped
 * in an ApiResponse. Any exception inside an action becomes a 502 whose Message holds the
 * processed exception details.
 */
using DataManagerAPI.Helpers;
using DataManagerAPI.Service;
using DataManagerAPI.ViewModels;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using DataManagerAPI.Databases.RetailCamControlPanel;
using ApiResponse = VelbeMex.ViewModel.ApiResponse;

namespace DataManagerAPI.Controllers
{
    [ApiController]
    [Route("[controller]/[action]")]
    public class APIController : ControllerBase
    {
        // Left out until PrestoService, ProcessManagerService and DataRetrieverService(context) compile (issues 11, 13);
        // these three were built here and never used.
        // private readonly PrestoService prestoService;
        // private readonly ProcessManagerService processManagerService;
        // private readonly DataRetrieverService dataRetrieverService;
        private readonly FileSystemDatabaseService fileSystemDatabaseService;
        /// <summary>
        /// Supplied through the constructor by dependency injection.
        /// </summary>
        private readonly IAirflowService _airflowService;

        /// <summary>
        /// ASP.NET Core builds a controller per request, so a new FileSystemDatabaseService is
        /// created for each call.
        /// </summary>
        public APIController(IAirflowService airflowService)
        {
            // prestoService = new PrestoService();
            // processManagerService = new ProcessManagerService();
            // dataRetrieverService = new DataRetrieverService(new Databases.RetailCamControlPanel.RetailCamControlPanelContext());
            fileSystemDatabaseService = new FileSystemDatabaseService();
            _airflowService = airflowService;
        }

        /// <summary>
        /// AllowAnonymous skips framework authorization, so access is checked by hand from the
        /// request headers. The result is one entry per device, with serial, camera name, last
        /// allocation, last heartbeat and tuned date.
        /// </summary>
        [AllowAnonymous]
        [HttpGet]
        public JsonResult Devices()
        {
            ApiResponse response = new ApiResponse();
            try
            {
                // A missing header casts from empty StringValues to null, and that null is passed
                // into the decrypt call.
                string token = (string)Request.Headers["AccessToken"];
                string aToken = (string)Request.Headers["AToken"];
                AccessToken accessToken = Utility.DecryptHexAccessToken(token, aToken, "");
                // A null token from decryption is the only case reported as an invalid token.
                if(accessToken == null)
                {
                    response.Status = 401;
                    response.Error = "Unauthorized.";
                    response.Message = "Invalid Access Token.";
                }
                else if(accessToken.Expiration < DateTime.UtcNow && accessToken.Expiration != Utility.DefaultDateTime())
                {
                    // Reached only when Expiration is already past. A token whose Expiration
                    // equals Utility.DefaultDateTime() skips this branch and is treated as never
                    // expiring.
                    response.Status = 401;
                    response.Error = "Unauthorized.";
                    response.Message = "Access Token has expired.";
                }
                else
                {
                    // The configuration key that holds the host address depends on whether the
                    // process runs in local debug.
                    string dataManagerAPIHostAddress = Utility.GetThisServerDataManagerHostAddress(Utility.IsLocalDebug() ? "Data_Manager_API_Server_Local" : "Data_Manager_API_Server");
                    // A fresh JWT is fetched on every request and sent below as the bearer token.
                    // If this call yields null, the dereference below throws and the catch returns
                    // 502.
                    JwtTokenVM jwtToken = Utility.GetModelFromAPICall<JwtTokenVM>(dataManagerAPIHostAddress + "/account/AuthorizeUser?internaltoken=<INTERNAL_API_TOKEN>");
                    // URL-encoded OData filter, where %20 is a space and %27 a quote. For
                    // CompanyID 5 and ServerGUID abc it reads "?$filter=CompanyID eq 5 and
                    // ServerGUID eq 'abc'".
                    string filterParameters = "?$filter=CompanyID%20eq%20" + accessToken.CompanyID.ToString() + "%20and%20ServerGUID%20eq%20%27" + accessToken.ServerGUID + "%27";
                    RestClient allServerDevicesClient = new(dataManagerAPIHostAddress + "/odata/DeviceListView" + filterParameters) { Timeout = -1 };
                    RestRequest allServerDevicesRequest = new(Method.GET);
                    // The caller's AToken is forwarded unchanged to the OData endpoint.
                    allServerDevicesRequest.AddHeader("AToken", aToken);
                    allServerDevicesRequest.AddHeader("Authorization", "Bearer " + jwtToken.jwtToken);
                    IRestResponse allServerDevicesResponse = allServerDevicesClient.Execute(allServerDevicesRequest);
                    // Any status other than 200 gives a 502 with no Message.
                    if(allServerDevicesResponse.StatusCode == HttpStatusCode.OK)
                    {
                        response.Status = 200;
                        response.Message = "OK";
                        // Only the OData "value" list is kept, and each row is reduced to five
                        // fields.
                        response.Data = JsonConvert.DeserializeObject<ODataResponse<DeviceListView>>(allServerDevicesResponse.Content)
                            .value.Select(s => new
                            {
                                s.Serial,
                                s.CameraName,
                                s.LastAllocationDateTime,
                                s.LastHeartBeatDateTime,
                                s.TunedDate
                            }).ToList();
                    }
                    else
                    {
                        response.Status = 502;
                        response.Error = "Bad Gateway";
                    }
                }
            }
            catch(Exception e)
            {
                // Also catches deserialization failures and null responses from the calls above.
                response.Status = 502;
                response.Error = "Bad Gateway";
                response.Message = Utility.ProcessExceptionDetails(e);
            }
            JsonResult json = response.ToJsonResult();
            return json;
        }
        /// <summary>
        /// Builds an area tree in up to four dependent OData calls: branches, then the areas in
        /// those branches, then device links and child groupings for those areas. Each later call
        /// runs only when the step before it returned rows.
        /// </summary>
        [AllowAnonymous]
        [HttpGet]
        public JsonResult Areas()
        {
            ApiResponse response = new ApiResponse();
            try
            {
                string token = (string)Request.Headers["AccessToken"];
                string aToken = (string)Request.Headers["AToken"];
                AccessToken accessToken = Utility.DecryptHexAccessToken(token, aToken, "");
                if(accessToken == null)
                {
                    response.Status = 401;
                    response.Error = "Unauthorized.";
                    response.Message = "Invalid Access Token.";
                }
                else if(accessToken.Expiration < DateTime.UtcNow && accessToken.Expiration != Utility.DefaultDateTime())
                {
                    response.Status = 401;
                    response.Error = "Unauthorized.";
                    response.Message = "Access Token has expired.";
                }
                else
                {
                    // The lists start empty, so skipped steps and the final projection still work
                    // and yield empty collections.
                    List<AllServerBranches> branches = new();
                    List<AllServerAreas> areas = new();
                    List<AreaCameraLinkageView> areaDeviceLinkages = new();
                    List<AreaGroupingConfigurations> areaGroupingConfigurations = new();
                    List<object> responseData = new();
                    string dataManagerAPIHostAddress = Utility.GetThisServerDataManagerHostAddress(Utility.IsLocalDebug() ? "Data_Manager_API_Server_Local" : "Data_Manager_API_Server");
                    JwtTokenVM jwtToken = Utility.GetModelFromAPICall<JwtTokenVM>(dataManagerAPIHostAddress + "/account/AuthorizeUser?internaltoken=<INTERNAL_API_TOKEN>");
                    string filterParameters = "?$filter=CompanyID%20eq%20" + accessToken.CompanyID.ToString() + "%20and%20ServerGUID%20eq%20%27" + accessToken.ServerGUID + "%27";
                    RestClient allServerBranchesClient = new(dataManagerAPIHostAddress + "/odata/AllServerBranches" + filterParameters) { Timeout = -1 };
                    RestRequest allServerBranchesRequest = new(Method.GET);
                    allServerBranchesRequest.AddHeader("AToken", aToken);
                    allServerBranchesRequest.AddHeader("Authorization", "Bearer " + jwtToken.jwtToken);
                    IRestResponse allBranchesServerRestResponse = allServerBranchesClient.Execute(allServerBranchesRequest);
                    // Unlike Devices, a failed call throws here, so the catch returns 502 with
                    // this text in Message.
                    if(allBranchesServerRestResponse.StatusCode != HttpStatusCode.OK)
                        throw new Exception("Failed to get Branches");
                    branches = JsonConvert.DeserializeObject<ODataResponse<AllServerBranches>>(allBranchesServerRestResponse.Content).value;
                    if(branches.Count() > 0)
                    {
                        // Branch IDs are joined into an OData "in" list; for IDs 3 and 7 this
                        // gives "BranchId in (3,7)". This query filters on ServerGUID only, not
                        // CompanyID.
                        filterParameters = "?$filter=ServerGUID%20eq%20%27" + accessToken.ServerGUID + "%27%20and%20BranchId%20in%20(" + string.Join(",", branches.Select(s => s.BranchId).ToList()) + ")";
                        RestClient allServerAreasClient = new(dataManagerAPIHostAddress + "/odata/AllServerAreas" + filterParameters) { Timeout = -1 };
                        RestRequest allServerAreasRequest = new(Method.GET);
                        allServerAreasRequest.AddHeader("AToken", aToken);
                        allServerAreasRequest.AddHeader("Authorization", "Bearer " + jwtToken.jwtToken);
                        IRestResponse allServerAreasRestResponse = allServerAreasClient.Execute(allServerAreasRequest);
                        if(allServerAreasRestResponse.StatusCode != HttpStatusCode.OK)
                            throw new Exception("Failed to get Areas");
                        areas = JsonConvert.DeserializeObject<ODataResponse<AllServerAreas>>(allServerAreasRestResponse.Content).value;
                    }
                    // With no branches, areas stays empty, the two calls below are skipped and the
                    // response is 200 with an empty list.
                    if(areas.Count() > 0)
                    {
                        // Device links are narrowed by CompanyID plus the area IDs returned by the
                        // previous call.
                        filterParameters = "?$filter=CompanyID%20eq%20" + accessToken.CompanyID.ToString() + "%20and%20AreaId%20in%20(" + string.Join(",", areas.Select(s => s.AreaId).ToList()) + ")";
                        RestClient areaDeviceViewClient = new(dataManagerAPIHostAddress + "/odata/AreaCameraLinkageView" + filterParameters) { Timeout = -1 };
                        RestRequest areaDeviceViewRequest = new(Method.GET);
                        areaDeviceViewRequest.AddHeader("AToken", aToken);
                        areaDeviceViewRequest.AddHeader("Authorization", "Bearer " + jwtToken.jwtToken);
                        IRestResponse areaDeviceViewRestResponse = areaDeviceViewClient.Execute(areaDeviceViewRequest);
                        if(areaDeviceViewRestResponse.StatusCode != HttpStatusCode.OK)
                            throw new Exception("Failed to get Area-Device Linkages");
                        areaDeviceLinkages = JsonConvert.DeserializeObject<ODataResponse<AreaCameraLinkageView>>(areaDeviceViewRestResponse.Content).value;

                        // Groupings are matched only on ParentAreaId, so an area is found as a
                        // parent and its children are collected as IDs.
                        filterParameters = "?$filter=ParentAreaId%20in%20(" + string.Join(",", areas.Select(s => s.AreaId).ToList()) + ")";
                        RestClient areaGroupingClient = new(dataManagerAPIHostAddress + "/odata/GetAreaGroupingConfigurations" + filterParameters) { Timeout = -1 };
                        RestRequest areaGroupingRequest = new(Method.GET);
                        areaGroupingRequest.AddHeader("AToken", aToken);
                        areaGroupingRequest.AddHeader("Authorization", "Bearer " + jwtToken.jwtToken);
                        IRestResponse areaGroupingRestResponse = areaGroupingClient.Execute(areaGroupingRequest);
                        if(areaGroupingRestResponse.StatusCode != HttpStatusCode.OK)
                            throw new Exception("Failed to get Child Areas");
                        areaGroupingConfigurations = JsonConvert.DeserializeObject<ODataResponse<AreaGroupingConfigurations>>(areaGroupingRestResponse.Content).value;

                    }
                    // Each area gathers its device links by AreaId and its child IDs by
                    // ParentAreaId. For example, area 4 with links to cameras A and B and
                    // groupings 4→9 and 4→12 yields Devices [A, B] and ChildAreas [9, 12].
                    areas.ForEach(thisArea =>
                    {
                        responseData.Add(new { thisArea.AreaId, thisArea.AreaName, thisArea.AreaCode,
                            Devices = areaDeviceLinkages.Where(w => w.AreaId == thisArea.AreaId).Select(s => new { s.CameraSerial, s.CameraName, s.RoiId }).ToList(),
                            ChildAreas = areaGroupingConfigurations.Where(w => w.ParentAreaId == thisArea.AreaId).Select(s => s.ChildAreaId).ToList()});
                    });
                    response.Status = 200;
                    response.Message = "OK";
                    response.Data = responseData;
                }
            }
            catch(Exception e)
            {
                response.Status = 502;
                response.Error = "Bad Gateway";
                response.Message = Utility.ProcessExceptionDetails(e);
            }
            JsonResult json = response.ToJsonResult();
            return json;
        }
        /// <summary>
        /// Returns each branch of the server with its devices and a branch-level tuned date. The
        /// device query is limited to the branch IDs that come back first.
        /// </summary>
        [AllowAnonymous]
        [HttpGet]
        public JsonResult Sites()
        {
            ApiResponse response = new ApiResponse();
            try
            {
                string token = (string)Request.Headers["AccessToken"];
                string aToken = (string)Request.Headers["AToken"];
                AccessToken accessToken = Utility.DecryptHexAccessToken(token, aToken, "");
                if(accessToken == null)
                {
                    response.Status = 401;
                    response.Error = "Unauthorized.";
                    response.Message = "Invalid Access Token.";
                }
                else if(accessToken.Expiration < DateTime.UtcNow && accessToken.Expiration != Utility.DefaultDateTime())
                {
                    response.Status = 401;
                    response.Error = "Unauthorized.";
                    response.Message = "Access Token has expired.";
                }
                else
                {
                    string dataManagerAPIHostAddress = Utility.GetThisServerDataManagerHostAddress(Utility.IsLocalDebug() ? "Data_Manager_API_Server_Local" : "Data_Manager_API_Server");
                    JwtTokenVM jwtToken = Utility.GetModelFromAPICall<JwtTokenVM>(dataManagerAPIHostAddress + "/account/AuthorizeUser?internaltoken=<INTERNAL_API_TOKEN>");
                    string filterParameters = "?$filter=CompanyID%20eq%20" + accessToken.CompanyID.ToString() + "%20and%20ServerGUID%20eq%20%27" + accessToken.ServerGUID + "%27";
                    RestClient allServerBranchesClient = new(dataManagerAPIHostAddress +  "/odata/AllServerBranches" + filterParameters) { Timeout = -1 };
                    RestRequest allServerBranchesRequest = new(Method.GET);
                    allServerBranchesRequest.AddHeader("AToken", aToken);
                    allServerBranchesRequest.AddHeader("Authorization", "Bearer " + jwtToken.jwtToken);
                    IRestResponse allBranchesServerRestResponse = allServerBranchesClient.Execute(allServerBranchesRequest);
                    // The same content is deserialized here, again below and once more in the
                    // else-if, and each pass yields the same branch list.
                    if(allBranchesServerRestResponse.StatusCode == HttpStatusCode.OK && JsonConvert.DeserializeObject<ODataResponse<AllServerBranches>>(allBranchesServerRestResponse.Content).value.Count() > 0)
                    {
                        List<AllServerBranches> branches = JsonConvert.DeserializeObject<ODataResponse<AllServerBranches>>(allBranchesServerRestResponse.Content).value;
                        // Appends to the existing CompanyID and ServerGUID filter, so devices must
                        // match all three conditions.
                        filterParameters += "%20and%20BranchID%20in%20(" + string.Join(",", branches.Select(s => s.BranchId).ToList()) + ")";
                        RestClient allServerDevicesClient = new(dataManagerAPIHostAddress + "/odata/DeviceListView" + filterParameters) { Timeout = -1 };
                        RestRequest allServerDevicesRequest = new(Method.GET);
                        allServerDevicesRequest.AddHeader("AToken", aToken);
                        allServerDevicesRequest.AddHeader("Authorization", "Bearer " + jwtToken.jwtToken);
                        IRestResponse allServerDevicesResponse = allServerDevicesClient.Execute(allServerDevicesRequest);
                        if(allServerDevicesResponse.StatusCode == HttpStatusCode.OK)
                        {
                            List<object> dataList = new();
                            List<DeviceListView> deviceListViews = JsonConvert.DeserializeObject<ODataResponse<DeviceListView>>(allServerDevicesResponse.Content).value;
                            branches.ForEach(thisBranch =>
                            {
                                // Matching is by BranchId, so devices without a branch in the list
                                // are dropped.
                                var thisDeviceListView = deviceListViews.Where(w => w.BranchId == thisBranch.BranchId).ToList();
                                // TunedDate is the newest device TunedDate only when the branch
                                // has devices and every one is IsVerified. If a single device is
                                // unverified, or the branch has none, the Unix epoch start is sent
                                // in its place.
                                dataList.Add(new
                                {
                                    thisBranch.BranchId,
                                    thisBranch.BranchName,
                                    thisBranch.BranchCode,
                                    TunedDate = thisDeviceListView.Count() != 0 && thisDeviceListView.Where(w => !w.IsVerified).Count() <= 0 ? thisDeviceListView.OrderByDescending(o => o.TunedDate).FirstOrDefault().TunedDate : new DateTime(1970, 1, 1),
                                    Devices = thisDeviceListView.Select(s => new { s.Serial, s.CameraName }).ToList()
                                });
                            });
                            response.Status = 200;
                            response.Message = "OK";
                            response.Data = dataList;
                        }
                        else
                        {
                            // The branch call succeeded but the device call did not.
                            response.Status = 502;
                            response.Error = "Bad Gateway";
                        }
                    }
                    else if(allBranchesServerRestResponse.StatusCode == HttpStatusCode.OK && JsonConvert.DeserializeObject<ODataResponse<AllServerBranches>>(allBranchesServerRestResponse.Content).value.Count() == 0)
                    {
                        response.Status = 200;
                        response.Message = "OK";
                        response.Data = new List<object>();
                    }
                    else
                    {
                        // Reached only when the branch call itself returned something other than
                        // 200.
                        response.Status = 502;
                        response.Error = "Bad Gateway";
                    }
                }
            }
            catch(Exception e)
            {
                response.Status = 502;
                response.Error = "Bad Gateway";
                response.Message = Utility.ProcessExceptionDetails(e);
            }
            JsonResult json = response.ToJsonResult();
            return json;
        }
    }
}
