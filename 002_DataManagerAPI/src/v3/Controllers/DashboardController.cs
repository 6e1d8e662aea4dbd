/*
 * Exposes dashboard instances, dashboard templates and saved widgets over HTTP under api/v3, with
 * every action forwarding to one DashboardManager built in the constructor. The [action] token in
 * the class route is replaced by each ActionName, so braces inside an ActionName become route
 * parameters. GetCompanyWidgetList has no ActionName and is reached by its method name instead.
 * The dashboard actions wrap the manager call so that any exception becomes a 400 response
 * carrying the exception message. The widget actions call the manager directly.
 */
using System;
using System.ComponentModel.DataAnnotations;
using VelbeMex.ViewModel;
using DataManagerAPI.Databases.RetailCamControlPanel;
using FensaTix.v3.Domain.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

namespace DataManagerAPI.v3.Controllers
{
    [ApiController]
    [Route("api/v3/[action]")]
    public class DashboardController : ControllerBase
    {
        /// <summary>
        /// A new manager is created with each controller instance, and MVC activates controllers
        /// per request, so no manager state carries from one request to the next.
        /// </summary>
        private DashboardManager _dashboardManager;

        public DashboardController() {
          _dashboardManager = new DashboardManager();
        }

        [HttpGet]
        [AllowAnonymous]
        [ActionName("Access/Dashboards")]
        public IActionResult GetAccessibleDashboards([Required] string encryptedAccessToken) {
            try {
                var dashboardVm = _dashboardManager.GetAccessibleDashboards(encryptedAccessToken);
                return Ok(dashboardVm);
            }
            catch(Exception e) {
                return BadRequest(e.Message);
            }
        }

        [HttpPost]
        [AllowAnonymous]
        [ActionName("Dashboards/{instanceId:long}/SaveInstance")]
        public IActionResult SaveInstance([FromRoute] long instanceId, [FromBody]UpdateDashboardVM updateDashboardVM) {
            try {
                _dashboardManager.UpdateInstance(instanceId, updateDashboardVM);
                return Ok();
            }
            catch(Exception e) {
                return BadRequest(e.Message);
            }
        }

        [HttpPost]
        [AllowAnonymous]
        [ActionName("Dashboards/SaveAsInstance")]
        public IActionResult SaveAsInstance([FromBody]DashboardInstanceCreationVM dashboardInstanceCreationVM) {
            try {
                // Responds 200 with whatever CreateInstance returns, serialized as the response
                // body.
                return Ok(_dashboardManager.CreateInstance(dashboardInstanceCreationVM));
            }
            catch(Exception e) {
                return BadRequest(e.Message);
            }
        }

        [HttpPost]
        [AllowAnonymous]
        [ActionName("Dashboard/CreateTemplate")]
        public IActionResult CreateTemplate([FromBody]DashboardTemplateCreationVM dashboardTemplateCreationVM) {
            try {
                return Ok(_dashboardManager.CreateTemplate(dashboardTemplateCreationVM));
            }
            catch(Exception e) {
                return BadRequest(e.Message);
            }
        }

        [HttpPost]
        [AllowAnonymous]
        [ActionName("Dashboards/{templateId:long}/SaveTemplate")]
        public IActionResult SaveTemplate([FromRoute] long templateId, [FromBody]UpdateDashboardVM updateDashboardVM) {
            try {
                _dashboardManager.UpdateTemplate(templateId, updateDashboardVM);
                return Ok();
            }
            catch(Exception e) {
                return BadRequest(e.Message);
            }
        }

        [HttpGet]
        [AllowAnonymous]
        [ActionName("Dashboards/{instanceId:long}/GetInstance")]
        public object GetDashboard([FromRoute]long instanceId){
            try {
                return _dashboardManager.GetDashboardInstances(instanceId);
            }
            catch(Exception e) {
                return BadRequest(e.Message);
            }
        }

        [HttpPost]
        [AllowAnonymous]
        [ActionName("Dashboards/SaveAsWidget")]
        public void SaveAsWidget([FromBody]Databases.RetailCamControlPanel.WidgetSaveVM widgetSaveVM) {
            // TemplateId is set to 0 whatever the request holds. The other five fields are copied
            // one for one from widgetSaveVM.
            DataManagerAPI.Databases.RetailCamControlPanel.WidgetInstances widgetSave = new WidgetInstances {
                TemplateId = 0,
                Name = widgetSaveVM.Name,
                Configuration = widgetSaveVM.Configuration,
                WidgetType = widgetSaveVM.WidgetType,
                CompanyId = widgetSaveVM.CompanyId,
                Parameters = widgetSaveVM.Parameters
            };

            _dashboardManager.CreateWidget(widgetSave);
        }
        
        [HttpGet]
        [AllowAnonymous]
        public System.Collections.Generic.List<DataManagerAPI.Databases.RetailCamControlPanel.WidgetInstances> GetCompanyWidgetList(long companyId) {
            return _dashboardManager.GetCompanyWidgetList(companyId);
        }

        [HttpGet]
        [ActionName("Dashboards/{widgetId:long}/GetWidget")]
        public DataManagerAPI.Databases.RetailCamControlPanel.WidgetInstances GetWidget([FromRoute]long widgetId){
            return _dashboardManager.GetWidgetById(widgetId);
        }
    }
}
