/*
 * Returns internal dashboard data for a fixed set of three metric codes as JSON, delegating the
 * query to an InternalDashboardService built over the injected InternalDashboardContext.
 */
using System;
using System.Collections.Generic;
using DataManagerAPI.Helpers;
using DataManagerAPI.Service;
using DataManagerAPI.ViewModels;
using DataManagerAPI.Databases.InternalDashboard;
using Microsoft.AspNetCore.Mvc;
using DataManagerAPI.EnumItem;
using DataManagerAPI.Databases.CDRdb;
using Microsoft.AspNetCore.Authorization;

namespace DataManagerAPI.Controllers
{
    [ApiController]
    [Route("[controller]/[action]")]
    public class InternalDashboardController : ControllerBase
    {
        private readonly InternalDashboardService internalDashboardService;
        public InternalDashboardController(InternalDashboardContext internalDashbaordContext)
        {
            this.internalDashboardService = new InternalDashboardService(internalDashbaordContext);
        }

        [HttpPost]
        [AllowAnonymous]
        public JsonResult GetInternalDashboardData()
        {
            List<InternalDashboardVM> internalDashboardVMs = new List<InternalDashboardVM>();

            // The requested codes are fixed here; callers cannot choose them, and adding a metric
            // means adding it to this list.
            List<MetricCode?> metricCodes = new List<MetricCode?>
            {
                MetricCode.PS01,
                MetricCode.PS10,
                MetricCode.PS08
            };

            // Any exception is discarded and the response is the initial empty list, so a failure
            // looks the same to the caller as having no data.
            try
            {
                //Get Internal Dashboard data.
                internalDashboardVMs = internalDashboardService.GetInternalDashboardData(metricCodes);
            }
            catch (Exception ex)
            {
            }
            return internalDashboardVMs.ToJsonResult();
        }
    }
}
