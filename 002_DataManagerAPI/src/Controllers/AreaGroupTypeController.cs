/*
 * Exposes a POST action that confirms deletion of an area group type, and a GET action that always
 * returns the string true. The POST action first decodes the AToken header into an access token.
 * It then hands the id to a service that is created lazily, and returns that service's response
 * unchanged. Any exception becomes status 400 with the exception message.
 */
using System;
using DataManagerAPI.Helpers;
using DataManagerAPI.ViewModels;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Authorization;
using FensaTix.Service;
using ApiResponse = VelbeMex.ViewModel.ApiResponse;

namespace DataManagerAPI.Controllers
{
    [ApiController]
    [Route("api/v2/[action]")]
    public class AreaGroupTypeController : ControllerBase 
    {
        #region service instance

        private AreaGroupTypeService _areaGroupTypeService;
        /// <summary>
        /// The service is created on the first delete call and reused for the rest of this
        /// controller instance's life, so the constructor has no work to do.
        /// </summary>
        private AreaGroupTypeService AreaGroupTypeService {
            get {
                if (_areaGroupTypeService == null)
                    _areaGroupTypeService = new AreaGroupTypeService();
                return _areaGroupTypeService;
            }
        }
        #endregion
        
        #region constructor
        public AreaGroupTypeController(
            )
        { }
        #endregion

        #region DELETE
        [AllowAnonymous]
        [HttpPost]
        public ApiResponse DeleteAreaGroupTypeConfirmation(Guid AreaGroupTypeId) {
            ApiResponse response = new ApiResponse();
            try {
                string headerAToken = Request.Headers["AToken"];
                // Only the AToken header is passed. A null token ends the call with 401 before the
                // service is touched.
                AccessToken thisToken = DataManagerAPI.Helpers.Utility.DecryptHexAccessToken(null, headerAToken, "");
                if (thisToken == null) {
                    response.Status = 401;
                    response.Message = "Unauthorized";
                    return response;
                }
                response = this.AreaGroupTypeService.DeleteAreaGroupTypeConfirmation(AreaGroupTypeId);

            } catch (Exception ex) {
                response.Status = 400;
                response.Error = ex.Message;
            }
            return response;
        }
        #endregion

        [AllowAnonymous]
        [HttpGet]
        [ActionName("Stat")]
        public string Stat() {
            return "true";
        }
    }
}
