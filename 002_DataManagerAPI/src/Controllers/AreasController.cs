/*
 * Serves a GET action that lists the caller's areas with their linked devices and child area ids,
 * and a POST action that forwards an area delete confirmation to a service that is built lazily.
 * The list comes from four OData queries against this server's own data manager host. They run in
 * order because each filter is built from the previous result: branches by company and server,
 * then areas in those branches, then camera linkages and grouping configurations for those areas.
 * Every query carries the caller's AToken plus a bearer JWT fetched once per request. Any failure
 * turns the whole response into a 502.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataManagerAPI.Databases.RetailCamControlPanel;
using ApiResponse = VelbeMex.ViewModel.ApiResponse;
using DataManagerAPI.Helpers;
using DataManagerAPI.Service;
using DataManagerAPI.ViewModels;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using Microsoft.AspNetCore.Authorization;
using FfareaService = FensaTix.Service.FfareaService;

namespace DataManagerAPI.Controllers {

    [ApiController]
    [Route ("api/v2/[action]")]
    public class AreasController : ControllerBase {
        #region service provider

        // Left out until PrestoService, ProcessManagerService and DataRetrieverService(context) compile (issues 11, 13);
        // these three were built here and never used.
        // private readonly PrestoService prestoService;
        // private readonly ProcessManagerService processManagerService;
        // private readonly DataRetrieverService dataRetrieverService;
        private readonly FileSystemDatabaseService fileSystemDatabaseService;
        #endregion

        #region private service
        private readonly IAirflowService _airflowService;
        private FfareaService _ffareaService;
        /// <summary>
        /// The service is built on the first delete call and reused afterwards for this controller
        /// instance.
        /// </summary>
        private FfareaService AreaService {
            get {
                if (_ffareaService == null)
                    _ffareaService = new FfareaService ();
                return _ffareaService;
            }
        }
        #endregion

        #region constructor
        public AreasController (IAirflowService airflowService) {
            // this.prestoService = new PrestoService ();
            // this.processManagerService = new ProcessManagerService ();
            // this.dataRetrieverService = new DataRetrieverService (new RetailCamControlPanelContext ());
            this.fileSystemDatabaseService = new FileSystemDatabaseService ();
            this._airflowService = airflowService;
        }
        #endregion

        #region GET
        [AllowAnonymous]
        [HttpGet]
        public JsonResult Areas () {
            ApiResponse response = new ApiResponse ();
            try {
                string headerAccessToken = Request.Headers["AccessToken"];
                string headerAToken = Request.Headers["AToken"];
                // Both the AccessToken and AToken headers are passed. A null token sets 401 and
                // skips all data gathering, but the response still leaves through ToJsonResult at
                // the end.
                AccessToken thisToken = DataManagerAPI.Helpers.Utility.DecryptHexAccessToken (headerAccessToken, headerAToken, "");
                if (thisToken == null) {
                    response.Status = 401;
                    response.Error = "Unauthorized.";
                    response.Message = "Invalid Access Token.";
                } else {
                    #region variables

                    // Each list starts empty, so a skipped stage leaves the later stages and the
                    // result builder with nothing to match. The result is then an empty data list
                    // rather than a null reference.
                    List<AllServerBranches> _Branches = new List<AllServerBranches> ();
                    List<AllServerAreas> _Areas = new List<AllServerAreas> ();
                    List<AreaCameraLinkageView> _AreaCameraLinkageViews = new List<AreaCameraLinkageView> ();
                    List<AreaGroupingConfigurations> _AreaGroupingConfigurations = new List<AreaGroupingConfigurations> ();
                    List<string> prestoResponseDatas = new List<string> ();
                    List<object> responseData = new List<object> ();
                    #endregion
                    #region API
                    // Chooses the local or the regular host setting depending on IsLocalDebug, so
                    // every OData call below goes to the same base address.
                    string url = DataManagerAPI.Helpers.Utility.GetThisServerDataManagerHostAddress ((DataManagerAPI.Helpers.Utility.IsLocalDebug () ? "Data_Manager_API_Server_Local" : "Data_Manager_API_Server"), null);
                    // The JWT fetched here is reused as the bearer token for all four OData
                    // requests in this action.
                    JwtTokenVM jwtToken = DataManagerAPI.Helpers.Utility.GetModelFromAPICall<JwtTokenVM> (url + "/account/AuthorizeUser?internaltoken=<INTERNAL_TOKEN>");

                    #region Branches
                    // Builds a URL-encoded filter, where %20 is a space and %27 a single quote.
                    // For CompanyID 5 and ServerGUID abc it reads $filter=CompanyID eq 5 and
                    // ServerGUID eq 'abc'.
                    var odataQuery = "?$filter=CompanyID%20eq%20" + thisToken.CompanyID.ToString () + "%20and%20ServerGUID%20eq%20%27" + thisToken.ServerGUID + "%27";
                    var client = new RestSharp.RestClient (url + "/odata/AllServerBranches" + odataQuery);
                    client.Timeout = -1;
                    var request = new RestSharp.RestRequest (RestSharp.Method.GET);
                    request.AddHeader ("AToken", headerAToken);
                    request.AddHeader ("Authorization", "Bearer " + jwtToken.jwtToken);
                    RestSharp.IRestResponse restResponse = client.Execute (request);
                    // Any status other than 200 aborts by throwing. The catch below turns that
                    // into a 502 that carries the exception details.
                    if (restResponse.StatusCode != System.Net.HttpStatusCode.OK) {
                        throw new Exception ("Failed to get Branches");
                    }
                    // The OData payload wraps its rows in a value array, and only that list is
                    // kept.
                    _Branches = Newtonsoft.Json.JsonConvert.DeserializeObject<ODataResponse<AllServerBranches>> (restResponse.Content).value;
                    #endregion

                    #region Area
                    // When there are no branches this query is skipped, so no empty in() filter is
                    // sent. _Areas then stays empty and the linkage stage is skipped too.
                    if (_Branches.Count () > 0) {
                        // Branch ids are joined with commas, so branches 3 and 7 give BranchId in
                        // (3,7), combined with the same ServerGUID condition.
                        odataQuery = "?$filter=ServerGUID%20eq%20%27" + thisToken.ServerGUID + "%27%20and%20BranchId%20in%20(" + string.Join (",", _Branches.Select (s => s.BranchId).ToList ()) + ")";
                        client = new RestSharp.RestClient (url + "/odata/AllServerAreas" + odataQuery);
                        client.Timeout = -1;
                        request = new RestSharp.RestRequest (RestSharp.Method.GET);
                        request.AddHeader ("AToken", headerAToken);
                        request.AddHeader ("Authorization", "Bearer " + jwtToken.jwtToken);
                        restResponse = client.Execute (request);
                        if (restResponse.StatusCode != System.Net.HttpStatusCode.OK) {
                            throw new Exception ("Failed to get Areas");
                        }
                        _Areas = Newtonsoft.Json.JsonConvert.DeserializeObject<ODataResponse<AllServerAreas>> (restResponse.Content).value;
                    }
                    #endregion

                    #region linkages
                    if (_Areas.Count () > 0) {
                        // Area ids are joined the same way, for example AreaId in (10,11), and the
                        // query is limited to the caller's company.
                        odataQuery = "?$filter=CompanyID%20eq%20" + thisToken.CompanyID.ToString () + "%20and%20AreaId%20in%20(" + string.Join (",", _Areas.Select (s => s.AreaId).ToList ()) + ")";
                        client = new RestSharp.RestClient (url + "/odata/AreaCameraLinkageView" + odataQuery);
                        client.Timeout = -1;
                        request = new RestSharp.RestRequest (RestSharp.Method.GET);
                        request.AddHeader ("AToken", headerAToken);
                        request.AddHeader ("Authorization", "Bearer " + jwtToken.jwtToken);
                        restResponse = client.Execute (request);
                        if (restResponse.StatusCode != System.Net.HttpStatusCode.OK) {
                            throw new Exception ("Failed to get Area-Device Linkages");
                        }
                        _AreaCameraLinkageViews = Newtonsoft.Json.JsonConvert.DeserializeObject<ODataResponse<AreaCameraLinkageView>> (restResponse.Content).value;

                        // This query filters only on ParentAreaId. It returns every grouping row
                        // whose parent is one of the listed areas, without a company condition.
                        odataQuery = "?$filter=ParentAreaId%20in%20(" + string.Join (",", _Areas.Select (s => s.AreaId).ToList ()) + ")";
                        client = new RestSharp.RestClient (url + "/odata/GetAreaGroupingConfigurations" + odataQuery);
                        client.Timeout = -1;
                        request = new RestSharp.RestRequest (RestSharp.Method.GET);
                        request.AddHeader ("AToken", headerAToken);
                        request.AddHeader ("Authorization", "Bearer " + jwtToken.jwtToken);
                        restResponse = client.Execute (request);
                        if (restResponse.StatusCode != System.Net.HttpStatusCode.OK) {
                            throw new Exception ("Failed to get Child Areas");
                        }
                        // Grouping rows are kept only to look up child ids by parent in the result
                        // builder below.
                        _AreaGroupingConfigurations = Newtonsoft.Json.JsonConvert.DeserializeObject<ODataResponse<AreaGroupingConfigurations>> (restResponse.Content).value;
                    }
                    #endregion
                    #endregion

                    #region Build Result
                    // Builds one anonymous object per area, in the order the areas were returned.
                    // Devices come from linkage rows with a matching AreaId, and childAreas from
                    // grouping rows with a matching ParentAreaId. For example, area 10 with two
                    // linkage rows and one grouping row to area 12 yields two devices and
                    // childAreas [12]. An area with neither gets two empty lists.
                    _Areas.ForEach (thisArea => {
                        responseData.Add (new {
                            areaId = thisArea.AreaId,
                                areaName = thisArea.AreaName,
                                devices = _AreaCameraLinkageViews.Where (w => w.AreaId == thisArea.AreaId).Select (s => new {
                                    cameraSerial = s.CameraSerial,
                                        cameraName = s.CameraName,
                                        roiId = s.RoiId,
                                }).ToList (),
                                childAreas = _AreaGroupingConfigurations.Where (w => w.ParentAreaId == thisArea.AreaId).Select (s => s.ChildAreaId).ToList ()
                        });
                    });
                    // Status 200 is set only after every query has succeeded and the result is
                    // fully built.
                    response.Status = 200;
                    response.Message = "OK";
                    response.Data = responseData;
                    #endregion
                }
            } catch (Exception ex) {
                // Failures while decoding the token, fetching the JWT, calling OData or
                // deserializing all land here. Each becomes a 502 with the processed exception
                // details in Message.
                response.Status = 502;
                response.Error = "Bad Gateway";
                response.Message = DataManagerAPI.Helpers.Utility.ProcessExceptionDetails (ex);
            }
            return response.ToJsonResult ();
        }
        #endregion

        #region DELETE
        [AllowAnonymous]
        [HttpPost]
        public VelbeMex.ViewModel.ApiResponse DeleteAreaConfirmation(long AreaId, int AreaType = 3) {
            VelbeMex.ViewModel.ApiResponse response = new VelbeMex.ViewModel.ApiResponse();
            try {
                string headerAToken = Request.Headers["AToken"];
                // Only AToken is checked here, whereas the GET action also passes AccessToken. A
                // null token returns 401 before any service work.
                AccessToken thisToken = DataManagerAPI.Helpers.Utility.DecryptHexAccessToken(null, headerAToken, "");
                if (thisToken == null) {
                    response.Status = 401;
                    response.Message = "Unauthorized";
                    return response;
                }
                response = this.AreaService.DeleteAreaConfirmation(AreaId, AreaType);

            } catch (Exception ex) {
                // Exceptions here become 400 with the raw exception message, not the 502 used by
                // the GET action.
                response.Status = 400;
                response.Error = ex.Message;
            }
            return response;
        }
        #endregion
    }
}
