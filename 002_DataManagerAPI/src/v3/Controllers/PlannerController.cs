/*
 * Reads, upserts and deletes staff schedules of three kinds, actual, modify and suggested, by
 * forwarding each request to one PlannerManager. Every kind has the same five actions: a staff
 * schedule within a time window, a site list, a site list within a window, an upsert from the
 * body, and a delete by id. The class-level [AllowAnonymous] covers all fifteen actions. Each
 * action turns any exception from the manager into a 400 with the exception message.
 */
using System;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Authorization;
using VelbeMex.ViewModel;
using FensaTix.Domain.Service;

namespace DataManagerAPI.v3.Controllers
{
    [AllowAnonymous]
    [Route("api/v3/[action]")]
    [ApiController]
    public class PlannerController : ControllerBase
    {
        /// <summary>
        /// The manager is created with each controller instance, and MVC builds a new controller
        /// instance per request.
        /// </summary>
        private readonly PlannerManager _plannerManager;

        public PlannerController(){
            _plannerManager = new PlannerManager();
        }

        [HttpGet]
        [ActionName("StaffActualScheduleByDate/{StaffId:long}")]
        public IActionResult GetStaffActualScheduleByDate([FromRoute] long StaffId, [FromQuery] DateTime startTime, [FromQuery]DateTime endTime){
            try{
                // The arguments go in the order staff id, start, end. The site methods below put
                // the time window first instead.
                return Ok(_plannerManager.GetStaffActualScheduleByDate(StaffId, startTime, endTime));
            }
            catch(Exception e){
                return BadRequest(e.Message);
            }
        }

        [HttpGet]
        [ActionName("StaffModifyScheduleByDate/{StaffId:long}")]
        public IActionResult GetStaffModifyScheduleByDate([FromRoute] long StaffId, [FromQuery] DateTime startTime, [FromQuery]DateTime endTime){
            try{
                return Ok(_plannerManager.GetStaffModifyScheduleByDate(StaffId, startTime, endTime));
            }
            catch(Exception e){
                return BadRequest(e.Message);
            }
        }

        [HttpGet]
        [ActionName("StaffSuggestedScheduleByDate/{StaffId:long}")]
        public IActionResult GetStaffSuggestedScheduleByDate([FromRoute] long StaffId, [FromQuery] DateTime startTime, [FromQuery]DateTime endTime){
            try{
                return Ok(_plannerManager.GetStaffSuggestedScheduleByDate(StaffId, startTime, endTime));
            }
            catch(Exception e){
                return BadRequest(e.Message);
            }
        }

        [HttpGet]
        [ActionName("{CompanyId:long}/SiteActualStaffScheduleList/{SiteId:long}")]
        public IActionResult GetSiteActualStaffScheduleList([FromRoute] long CompanyId, [FromRoute] long SiteId){
            try{
                // No time window is passed here, so any limit on the range of entries is up to the
                // manager.
                return Ok(_plannerManager.GetSiteActualStaffScheduleList(CompanyId, SiteId));
            }
            catch(Exception e){
                return BadRequest(e.Message);
            }
        }

        [HttpGet]
        [ActionName("{CompanyId:long}/SiteActualStaffScheduleListByDate/{SiteId:long}")]
        public IActionResult GetSiteActualStaffScheduleListByDate([FromQuery] DateTime startTime, [FromQuery] DateTime endTime, [FromRoute] long CompanyId, [FromRoute] long SiteId){
            try{
                // The manager takes the window before the ids, the reverse of their order in the
                // route.
                return Ok(_plannerManager.GetSiteActualStaffScheduleListByDate(startTime, endTime, CompanyId, SiteId));
            }
            catch(Exception e){
                return BadRequest(e.Message);
            }
        }

        [HttpGet]
        [ActionName("{CompanyId:long}/SiteModifyScheduleList/{SiteId:long}")]
        public IActionResult GetSiteModifyScheduleList([FromRoute] long CompanyId, [FromRoute] long SiteId){
            try{
                return Ok(_plannerManager.GetSiteModifyScheduleList(CompanyId, SiteId));
            }
            catch(Exception e){
                return BadRequest(e.Message);
            }
        }

        [HttpGet]
        [ActionName("{CompanyId:long}/SiteModifyScheduleListByDate/{SiteId:long}")]
        public IActionResult GetSiteModifyScheduleListByDate([FromQuery] DateTime startTime, [FromQuery] DateTime endTime, [FromRoute] long CompanyId, [FromRoute] long SiteId){
            try{
                return Ok(_plannerManager.GetSiteModifyScheduleListByDate(startTime, endTime, CompanyId, SiteId));
            }
            catch(Exception e){
                return BadRequest(e.Message);
            }
        }

        [HttpGet]
        [ActionName("{CompanyId:long}/SiteSuggestedScheduleList/{SiteId:long}")]
        public IActionResult GetSiteSuggestedScheduleList([FromRoute] long CompanyId, [FromRoute] long SiteId){
            try{
                return Ok(_plannerManager.GetSiteSuggestedScheduleList(CompanyId, SiteId));
            }
            catch(Exception e){
                return BadRequest(e.Message);
            }
        }

        [HttpGet]
        [ActionName("{CompanyId:long}/SiteSuggestedScheduleListByDate/{SiteId:long}")]
        public IActionResult GetSiteSuggestedScheduleListByDate([FromQuery] DateTime startTime, [FromQuery] DateTime endTime, [FromRoute] long CompanyId, [FromRoute] long SiteId){
            try{
                return Ok(_plannerManager.GetSiteSuggestedScheduleListByDate(startTime, endTime, CompanyId, SiteId));
            }
            catch(Exception e){
                return BadRequest(e.Message);
            }
        }

        [HttpPost]
        [ActionName("ActualStaffSchedule")]
        public IActionResult UpsertActualStaffSchedule(ActualStaffScheduleVM actualStaffSchedule){
            try {
                // Success is an empty 200. Whether the call inserts or updates is decided inside
                // the manager.
                _plannerManager.UpsertActualStaffSchedule(actualStaffSchedule);
                return Ok();
            }
            catch(Exception e) {
                return BadRequest(e.Message);
            }
        }

        [HttpPost]
        [ActionName("ModifySchedule")]
        public IActionResult UpsertModifySchedule(ModifyScheduleVM modifySchedule){
            try{
                _plannerManager.UpsertModifySchedule(modifySchedule);
                return Ok();
            }
            catch(Exception e){
                return BadRequest(e.Message);
            }
        }

        [HttpPost]
        [ActionName("SuggestedSchedule")]
        public IActionResult UpsertSuggestedSchedule(SuggestedScheduleVM suggestedScheduleVM){
            try{
                _plannerManager.UpsertSuggestedSchedule(suggestedScheduleVM);
                return Ok();
            }
            catch(Exception e){
                return BadRequest(e.Message);
            }
        }

        [HttpDelete]
        [ActionName("ActualStaffSchedule/{Id:long}")]
        public IActionResult DeleteActualStaffSchedule([FromRoute] long Id){
            try {
                _plannerManager.DeleteActualStaffSchedule(Id);
                return Ok();
            }
            catch(Exception e) {
                return BadRequest(e.Message);
            }
        }

        [HttpDelete]
        [ActionName("ModifySchedule/{Id:long}")]
        public IActionResult DeleteModifySchedule([FromRoute] long Id){
            try {
                _plannerManager.DeleteModifySchedule(Id);
                return Ok();
            }
            catch(Exception e) {
                return BadRequest(e.Message);
            }
        }

        [HttpDelete]
        [ActionName("SuggestedSchedule/{Id:long}")]
        public IActionResult DeleteSuggestedSchedule([FromRoute] long Id){
            try {
                _plannerManager.DeleteSuggestedSchedule(Id);
                return Ok();
            }
            catch(Exception e) {
                return BadRequest(e.Message);
            }
        }
    }
}
