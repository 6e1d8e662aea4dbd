/*
 * Exposes report schedule operations under api/v3, with each URL segment taken from the action's
 * ActionName, such as api/v3/CreateReportSchedule. Each action forwards its bound arguments to the
 * controller's ReportSchedulerManager. On success it returns 200, with the manager's result except
 * for the two patch calls, which return an empty body. Any exception becomes a 400 whose body is
 * the exception message. ASP.NET Core normally builds one controller per request, so the manager
 * lives for one call.
 */
using FensaTix.v3.Domain.Objects;
using FensaTix.v3.Domain.Services;
using VelbeMex.ViewModel;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Collections.Generic;
using Microsoft.AspNetCore.Authorization;

namespace DataManagerAPI.v3.Controllers
{
    [ApiController]
    [Route("api/v3/[action]")]
    public class ReportSchedulerController:  ControllerBase
    {
        ReportSchedulerManager _reportSchedulerManager;
        public ReportSchedulerController()
        {
            _reportSchedulerManager = new ReportSchedulerManager();
        }

        /// <summary>
        /// The view model is a complex type, so [ApiController] binds it from the JSON body and
        /// answers 400 by itself if the body is missing or invalid, before this method runs.
        /// </summary>
        [HttpPost, AllowAnonymous, ActionName("CreateReportSchedule")]
        public IActionResult CreateReportSchedulerSettings(ReportSchedulerSettingVM reportSchedulerSettingVM)
        {
            try
            {
                return Ok(_reportSchedulerManager.CreateReportSchedulerSettings(reportSchedulerSettingVM));
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }

        [HttpPost, AllowAnonymous, ActionName("UpdateReportSchedule")]
        public IActionResult UpdateReportSchedulerSettings(ReportSchedulerSettingVM reportSchedulerSettingVM)
        {
            try
            {
                return Ok(_reportSchedulerManager.UpdateReportSchedulerSettings(reportSchedulerSettingVM));
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }

        /// <summary>
        /// Id has no route token, so it binds from the query string even on this POST, e.g.
        /// api/v3/GetReportSchedule?Id=5; an absent Id stays 0.
        /// </summary>
        [HttpPost, AllowAnonymous, ActionName("GetReportSchedule")]
        public IActionResult GetReportSchedule(long Id)
        {
            try
            {
                return Ok(_reportSchedulerManager.GetReportSchedule(Id));
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }
        
        [HttpGet, AllowAnonymous, ActionName("GetReportScheduler")]
        public IActionResult GetReportScheduler(long Id)
        {
            try
            {
                return Ok(_reportSchedulerManager.GetReportScheduler(Id));
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }

        
[HttpPost, AllowAnonymous, ActionName("PatchReportSchedulerWithDashboardIds")]
public IActionResult PatchReportSchedulerWithDashboardIds(long oldId, [FromBody] DashboardIdInputModel inputModel)
{
    try
    {
        _reportSchedulerManager.PatchReportSchedulerFromEmailSchdule(oldId, inputModel.DashboardIds);
        return Ok();
    }
    catch (Exception ex)
    {
        return BadRequest(ex.Message);
    }
}

/// <summary>
/// Body shape for the patch above, e.g. {"DashboardIds":[3,7]}; if the JSON omits the property,
/// DashboardIds stays null and is passed on as null.
/// </summary>
public class DashboardIdInputModel
{
    public List<long> DashboardIds { get; set; }
}






        
/// <summary>
/// All three arguments are simple types, so each is read from the query string.
/// </summary>
[HttpPost, AllowAnonymous, ActionName("PatchDashboardInstanceFromEmailSchdule")]
public IActionResult PatchDashboardInstanceFromEmailSchdule(long oldReportId, long newReportTemplateID, string entitytype)
{
    try
    {
        _reportSchedulerManager.PatchDashboardInstanceFromEmailSchdule(oldReportId, newReportTemplateID, entitytype);
        return Ok();
    }
    catch (Exception ex)
    {
        return BadRequest(ex.Message);
    }
}


    }
}
