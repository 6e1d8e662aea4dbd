/*
 * Serves reading, saving and LDAP-testing of a company's directory settings, each behind the same
 * two-header token check. Reads query the injected RetailCamControlPanelContext directly and are
 * scoped to the company carried in the decrypted token. Saving and connection testing are
 * delegated to CompanyService. Every action presets status 400, returns early with 401 or 403 when
 * a check fails, sets 200 only after the service call returns, and turns any exception into 500
 * with the converted exception text in Error.
 */
using DataManagerAPI.Helpers;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Data.SqlClient;
using System.Linq;
using System.Net;
using DataManagerAPI.ViewModels;
using DataManagerAPI.Databases.RetailCamControlPanel;
using Microsoft.EntityFrameworkCore;
using Service;
using Microsoft.AspNetCore.Authorization;
using FensaTix.DomainObject.ViewModel;
using ApiResponse = VelbeMex.ViewModel.ApiResponse;

namespace DataManagerAPI.Controllers
{
    [ApiController]
    [Route("[controller]/[action]")]
    public class CompanyController : ControllerBase
    {
        /// <summary>
        /// Created directly with no arguments; unlike the context, it does not come from dependency
        /// injection.
        /// </summary>
        private CompanyService _companyService;
        private readonly RetailCamControlPanelContext _rccpContext;

        /// <summary>
        /// The injected context is used only by GetCompanySettings, to look up the settings row for
        /// the caller's company.
        /// </summary>
        public CompanyController(RetailCamControlPanelContext rccpContext)
        {
            _companyService = new CompanyService();
            _rccpContext = rccpContext;
        }

        [HttpGet]
        [AllowAnonymous]
        public ApiResponse GetCompanySettings()
        {
            var apiResponse = new ApiResponse();
            // Default status; every exit below overwrites it, and the early 401 return leaves
            // Error and Message unset.
            apiResponse.Status = (int)HttpStatusCode.BadRequest;
            try
            {
                var accessToken = (string)Request.Headers["AccessToken"];
                var hexAccessToken = (string)Request.Headers["AToken"];

                var DecryptedAccessToken = (Utility.DecryptHexAccessToken(accessToken, hexAccessToken));
                if (DecryptedAccessToken == null)
                {
                    apiResponse.Status = (int)HttpStatusCode.Unauthorized;
                    return apiResponse;
                }

                // The query is only composed here and runs at FirstOrDefault; the Where clause
                // ties the lookup to the token's company, so a caller can read only its own
                // settings.
                var _companySettingsVMIQ = _rccpContext.CompanySettings.Where(w => w.CompanyId == DecryptedAccessToken.CompanyID)
                                                                    .Select(s => new CompanyVM
                                                                    {
                                                                        Id = s.CompanyId,
                                                                        IsUsingAD = s.IsUsingAd,
                                                                        ADId = s.Adid
                                                                    });
                // Null when the company has no settings row, and that null is passed to the
                // service unchanged.
                var _companySettingsVM = _companySettingsVMIQ.FirstOrDefault();
                apiResponse.Data = _companyService.GetCompanySettings(_companySettingsVM);
                apiResponse.Status = (int)HttpStatusCode.OK;
            }
            catch (Exception ex)
            {
                apiResponse.Status = (int)HttpStatusCode.InternalServerError;
                // Status 500 here, unlike the 502 used by the chart and dashboard controllers for
                // the same situation.
                apiResponse.Error = ex.ConvertModelToString();
            }
            return apiResponse;
        }

        [HttpPost]
        [AllowAnonymous]
        public ApiResponse SaveCompanySettings(CompanyVM companyVM)
        {
            var apiResponse = new ApiResponse();
            apiResponse.Status = (int)HttpStatusCode.BadRequest;
            try
            {
                var accessToken = (string)Request.Headers["AccessToken"];
                var hexAccessToken = (string)Request.Headers["AToken"];

                var DecryptedAccessToken = (Utility.DecryptHexAccessToken(accessToken, hexAccessToken));
                if (DecryptedAccessToken == null)
                {
                    apiResponse.Status = (int)HttpStatusCode.Unauthorized;
                    return apiResponse;
                }

                // The posted Id must match the company in the token; otherwise 403 is returned
                // before the service is called, so one company cannot overwrite another's
                // settings.
                if (companyVM.Id != DecryptedAccessToken.CompanyID)
                {
                    apiResponse.Status = (int)HttpStatusCode.Forbidden;
                    return apiResponse;
                }

                apiResponse.Data = _companyService.SaveCompanySettings(companyVM);
                apiResponse.Status = (int)HttpStatusCode.OK;
            }
            catch (Exception ex)
            {
                apiResponse.Status = (int)HttpStatusCode.InternalServerError;
                apiResponse.Error = ex.ConvertModelToString();
            }
            return apiResponse;
        }

        [HttpPost]
        [AllowAnonymous]
        public ApiResponse TestLDAPConnection(CompanyVM companyVM)
        {
            var apiResponse = new ApiResponse();
            apiResponse.Status = (int)HttpStatusCode.BadRequest;
            try
            {
                var accessToken = (string)Request.Headers["AccessToken"];
                var hexAccessToken = (string)Request.Headers["AToken"];

                var DecryptedAccessToken = (Utility.DecryptHexAccessToken(accessToken, hexAccessToken));
                if (DecryptedAccessToken == null)
                {
                    apiResponse.Status = (int)HttpStatusCode.Unauthorized;
                    return apiResponse;
                }

                // The posted model goes to the service exactly as received, with only the token
                // check done beforehand.
                apiResponse.Data = _companyService.TestLDAPConnection(companyVM);
                apiResponse.Status = (int)HttpStatusCode.OK;
            }
            catch (Exception ex)
            {
                apiResponse.Status = (int)HttpStatusCode.InternalServerError;
                apiResponse.Error = ex.ConvertModelToString();
            }
            return apiResponse;
        }

        /// <summary>
        /// Has no HTTP verb attribute, so it answers any method on the Company/Test route and
        /// returns a bare string instead of an ApiResponse.
        /// </summary>
        public string Test()
        {
            return "test";
        }
    }
}
