/*
 * Reads the AccessToken and AToken request headers and decrypts them into a token, then answers
 * with a 401 JSON response unless that token exists and carries the "superadmin" role; any
 * exception during these steps becomes a 502 response instead.
 */
using System;
using DataManagerAPI.Helpers;
using DataManagerAPI.ViewModels;
using VelbeMex.ViewModel;
using Microsoft.AspNetCore.Mvc;

namespace DataManagerAPI.Controllers
{
    [ApiController]
    [Route("api/[action]")]
    public class DataObjectController : ControllerBase
    {

        [HttpGet]
        public JsonResult GetCompanyDetails()
        {

            var responseVM = new ApiResponse();
            try
            {
                var _headers = Request.Headers;
                string accessToken = _headers["AccessToken"];
                string atoken = _headers["AToken"];
                var Token = Utility.DecryptHexAccessToken(accessToken, atoken, "");
                // The role check is an exact, case-sensitive string comparison, so "SuperAdmin" is
                // rejected.
                if (Token == null || Token.Role != "superadmin")
                {
                    responseVM.Status = 401;
                    responseVM.Error = "Unauthorized.";
                    responseVM.Message = "Invalid Access Token.";
                    return responseVM.ToJsonResult();
                }

               
            }
            catch (Exception ex)
            {
                responseVM.Status = 502;
                responseVM.Error = "Bad Gateway";
                responseVM.Message = ex.ProcessExceptionDetails();
            }

            // Reached both for an authorized caller, with the response left unset, and after a
            // caught exception.
            return responseVM.ToJsonResult();

            
        }
    }
}
