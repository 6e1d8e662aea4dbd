/*
 * Exposes company-level endpoints that read company records, accounts and support plans, change
 * wifi and announcement settings, remove sites, move whole company entity data in and out, and
 * control which pages a company may access. Most actions forward their input to CompanyManager;
 * the import goes to AccountManager and page access to PageManager. All actions are anonymous.
 * Failures become 400 responses: most carry the bare message, while the two entity-data actions
 * wrap it in an { error } object. Two POST actions take only simple parameters, which
 * [ApiController] binds from the query string.
 */
using System;
using System.ComponentModel.DataAnnotations;
using FensaTix.v3.Domain.Objects;
using Microsoft.AspNetCore.Mvc;
using FensaTix.Domain.Services;
using DataManagerAPI.Databases.RetailCamControlPanel;
using DataManagerAPI.Helpers;
using FensaTix.Domain;
using Microsoft.AspNetCore.Authorization;
using FensaTix.v3.Domain.Services;
using VelbeMex.ViewModel;

namespace DataManagerAPI.v3.Controllers
{
    /// <summary>
    /// Templates such as {companyId:long} only match numeric segments, so Company/abc/Announcement
    /// finds no route and gets a 404. Unconstrained segments like {companyId} match any text and
    /// fail later, at binding.
    /// </summary>
    [Route("api/v3/[action]")]
    [ApiController]
    public class CompanyController : ControllerBase
    {
        readonly CompanyManager _companyManager;
        readonly AccountManager _accountManager;
        readonly PageManager _pageManager;

        /// <summary>
        /// Each controller instance builds its own three managers; nothing is shared between
        /// requests.
        /// </summary>
        public CompanyController()
        {
            _companyManager = new CompanyManager();
            _accountManager = new AccountManager();
            _pageManager = new PageManager();
        }

        [AllowAnonymous]
        [HttpDelete]
        [ActionName("Company/{companyId:long}/Site/{siteId:long}")]
        public IActionResult RemoveSite([FromRoute] long companyId, [FromRoute] long siteId)
        {
            try
            {
                // Both ids come from the route. An empty 200 means the manager call returned
                // without throwing.
                _companyManager.RemoveSite(companyId, siteId);
                return Ok();
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }

        [HttpGet]
        [AllowAnonymous]
        [ActionName("Company/{companyId:long}")]
        public IActionResult GetCompany([FromRoute] long companyId
            , [Required] string serverGuid)
        {
            try
            {
                // The manager takes serverGuid first and the company id second, the reverse of the
                // parameter order above.
                var company = _companyManager.GetCompany(serverGuid, companyId);
                return Ok(company);
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }

        [HttpPost]
        [AllowAnonymous]
        [ActionName("Company/GetCompanyAccount")]
        public IActionResult GetCompanyAccount(CompanyAccountPayload payload)
        {
            try
            {
                var accountInfo = _companyManager.GetCompanyAccount(payload);
                return Ok(accountInfo);
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }

        [HttpPost]
        [AllowAnonymous]
        [Consumes("application/json")]
        [ActionName("Company/GetCompanySupportContractSubscription")]
        public IActionResult GetCompanySupportContractSubscription(CompanySupportContractSubscriptionPayload payload)
        {
            try
            {
                var support = _companyManager.GetCompanySupportContractSubscription(payload);
                return Ok(support);
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }

        [HttpPost]
        [AllowAnonymous]
        [ActionName("Company/GetCompanySupportServicePlan")]
        public IActionResult GetCompanySupportServicePlan(CompanySupportServicePlanPayload payload)
        {
            try
            {
                var result = _companyManager.GetCompanySupportServicePlan(payload);
                return Ok(result);
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }

        [HttpPost]
        [AllowAnonymous]
        [ActionName("Company/GetCompany")]
        [Obsolete]
        public IActionResult GetCompany(string serverGuid, long id)
        {
            try
            {
                var company = _companyManager.GetCompany(serverGuid, id);
                return Ok(company);
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }

        [HttpPost]
        [AllowAnonymous]
        [ActionName("Company/GetCompanySupportContractSubscription")]
        public IActionResult GetCompanySupportContractSubscription(string serverGuid, long companyId)
        {
            try
            {
                var company = _companyManager.GetCompanySupportContractSubscription(serverGuid, companyId);
                return Ok(company);
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }        

        [HttpPost]
        [AllowAnonymous]
        [ActionName("Company/{CompanyId}/Settings/Wifi")]
        public IActionResult UpdateWifi(VelbeMex.ViewModel.WifiVM wifiVM)
        {
            try
            {
                _companyManager.UpdateWifi(wifiVM);        
                return Ok();
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }

        [HttpPost]
        [AllowAnonymous]        
        [ActionName("Company/{CompanyId}/Settings/WifiCounting")]
        public IActionResult UpdateWifiCounting(VelbeMex.ViewModel.WifiCountingVM wifiCountingVM)
        {
            try
            {                
                // Same shape as UpdateWifi: only the body is passed on, and success is an empty
                // 200.
                _companyManager.UpdateWifiCounting(wifiCountingVM);
                return Ok();
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }


        [HttpGet]
        [AllowAnonymous]
        [ActionName("Company/{companyId:long}/Announcement")]
        public IActionResult GetAnouncementMessage([FromRoute] long companyId)
        {
            try
            {
                // Whatever the manager returns is sent as the 200 body, with no reshaping here.
                var result = _companyManager.GetAnnouncementMessage(companyId);
                return Ok(result);
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }

        [HttpPost]
        [AllowAnonymous]
        [ActionName("Company/UpdateAnnouncement")]
        public IActionResult UpdateAnnoucementMessage(VelbeMex.ViewModel.AnnoucementMessagePayload payload)
        {
            try
            {
                // Announcement changes are read from the body payload, and no company id is taken
                // from the route.
                _companyManager.UpdateAnnoucementMessage(payload);
                return Ok();
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }





        #region Entity Data Manager 

        [HttpGet]
        [AllowAnonymous]
        [ActionName("Company/EntityData")]
        public IActionResult CompanyEntityData(string serverGuid, long id)
        {
            // result is set on both the success and failure paths and returned once at the end.
            IActionResult result = null;

            try
            {
                // Any exception while constructing the Company object or reading its EntityData
                // property falls into the catch below.
                var entity = new FensaTix.v3.Domain.Objects.Company(serverGuid, id);
                var entityData = entity.EntityData;

                result = Ok(entityData);
            }
            catch (Exception ex)
            {
                // Unlike most actions in this controller, the error body is an anonymous object,
                // so clients receive JSON of the form { "error": message }.
                result = BadRequest(new { error = ex.Message });
            }

            return result;
        }

        [HttpPost]
        [AllowAnonymous]
        [ActionName("Company/EntityData/Import")]
        public IActionResult ImportCompanyEntityData(VelbeMex.ImportRuleViewModel.EntityData payload)
        {
            IActionResult result = null;

            try
            {
                // The company is created first because the settings update depends on it. That
                // update runs only when IsNullOrEmpty on the returned company is false; otherwise
                // the import still answers 200 with no settings applied.
                Companies company = _accountManager.CreateCompany(payload);
                if (!(company.IsNullOrEmpty()))
                {
                    _accountManager.UpdateCompanySetting(payload);
                }

                result = Ok();
            }
            catch (Exception ex)
            {
                result = BadRequest(new { error = ex.Message });
            }

            return result;
        }

        #endregion

        #region USER PERMISSION

        [HttpGet]
        [AllowAnonymous]
        [ActionName("Company/{companyId}/AccessiblePages")]
        public IActionResult GetCompanyAccessiblePages([FromRoute]long companyId)
        {
            try
            {
                // The route segment has no :long constraint, so a non-numeric id matches the route
                // and then fails binding with an automatic 400.
                return Ok(_pageManager.GetCompanyAccessiblePages(companyId));
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }

        [HttpPost]
        [AllowAnonymous]
        [ActionName("Company/{companyId}/AccessiblePages")]
        public IActionResult SetCompanyAccessiblePages([FromRoute]long companyId, SetAccessiblePagesVM setAccessiblePagesVM)
        {
            try
            {
                // Pages to add and pages to remove go to the manager in a single call, taken from
                // the body; the company is named by the route id, not the body.
                _pageManager.SetCompanyAccessiblePages(companyId, setAccessiblePagesVM.PageIdsToAdd, setAccessiblePagesVM.PageIdsToRemove);
                return Ok();
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }
        #endregion
    }
}
