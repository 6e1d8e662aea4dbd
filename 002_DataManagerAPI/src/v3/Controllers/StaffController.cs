/*
 * Maps staff records and their shift preferences, shift wages and relation links onto HTTP verbs
 * under api/v3. GET reads a staff member, POST upserts and DELETE removes, and each call goes
 * straight to the controller's StaffManager. Only GetStaffById returns data; the other actions
 * answer an empty 200 on success. Any exception becomes 400 carrying its message.
 */
using VelbeMex.ViewModel;
using Service.ViewModel;
using FensaTix.Domain.Service;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using System;

namespace DataManagerAPI.v3.Controllers
{
    [Route("api/v3/[action]")]
    [ApiController]
    public class StaffController : ControllerBase
    {
        private readonly StaffManager _staffManager;

        public StaffController()
        {
            _staffManager = new StaffManager();
        }

        /// <summary>
        /// The :long constraint means a non-numeric StaffId never matches this route, giving 404
        /// rather than a 400 from the catch.
        /// </summary>
        [AllowAnonymous, HttpGet, ActionName("Staff/{StaffId:long}")]
        public IActionResult GetStaffById([FromRoute] long StaffId)
        {
            try
            {
                return Ok(_staffManager.GetStaffById(StaffId));
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }

        /// <summary>
        /// The controller makes no create-or-update choice; it passes the whole body view model to
        /// UpsertStaff.
        /// </summary>
        [AllowAnonymous, HttpPost, ActionName("Staff")]
        public IActionResult UpsertStaff(StaffVM staffVM)
        {
            try
            {
                _staffManager.UpsertStaff(staffVM);
                return Ok();
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }

        /// <summary>
        /// Id has no type constraint, so a non-numeric value still matches the route, fails long
        /// binding and gets [ApiController]'s automatic 400 before the method runs.
        /// </summary>
        [AllowAnonymous, HttpDelete, ActionName("Staff/{Id}")]
        public IActionResult DeleteStaff([FromRoute] long Id)
        {
            try
            {
                _staffManager.DeleteStaff(Id);
                return Ok();
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }

        /// <summary>
        /// Overload on the bare Staff route: the record to delete comes from the request body,
        /// because [ApiController] binds complex parameters from the body even on DELETE.
        /// </summary>
        [AllowAnonymous, HttpDelete, ActionName("Staff")]
        public IActionResult DeleteStaff(StaffVM staffVM)
        {
            try
            {
                _staffManager.DeleteStaff(staffVM);
                return Ok();
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }

        [AllowAnonymous, HttpPost, ActionName("ShiftPreference")]
        public IActionResult UpsertShiftPreference(ShiftPreferenceVM shiftPreferenceVM)
        {
            try
            {
                _staffManager.UpsertShiftPreference(shiftPreferenceVM);
                return Ok();
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }

        /// <summary>
        /// This shares the ShiftPreference route with the upsert above; the HTTP verb alone picks
        /// which action runs, and both take the body view model.
        /// </summary>
        [AllowAnonymous, HttpDelete, ActionName("ShiftPreference")]
        public IActionResult DeleteShiftPreference(ShiftPreferenceVM shiftPreferenceVM)
        {
            try
            {
                _staffManager.DeleteShiftPreference(shiftPreferenceVM);
                return Ok();
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }

        [AllowAnonymous, HttpPost, ActionName("ShiftWage")]
        public IActionResult UpsertShiftWage(ShiftWageVM shiftWageVM)
        {
            try
            {
                _staffManager.UpsertShiftWage(shiftWageVM);
                return Ok();
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }

        /// <summary>
        /// Same verb split as ShiftPreference: POST upserts the body's wage and DELETE removes it.
        /// </summary>
        [AllowAnonymous, HttpDelete, ActionName("ShiftWage")]
        public IActionResult DeleteShiftWage(ShiftWageVM shiftWageVM)
        {
            try
            {
                _staffManager.DeleteShiftWage(shiftWageVM);
                return Ok();
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }

        [AllowAnonymous, HttpPost, ActionName("StaffRelationLink")]
        public IActionResult UpsertStaffRelationLink(StaffRelationLinkVM staffRelationLinkVM)
        {
            try
            {
                _staffManager.UpsertStaffRelationLink(staffRelationLinkVM);
                return Ok();
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }

        /// <summary>
        /// Last of the POST/DELETE pairs; the relation link to remove is taken whole from the body.
        /// </summary>
        [AllowAnonymous, HttpDelete, ActionName("StaffRelationLink")]
        public IActionResult DeleteStaffRelationLink(StaffRelationLinkVM staffRelationLinkVM)
        {
            try
            {
                _staffManager.DeleteStaffRelationLink(staffRelationLinkVM);
                return Ok();
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }
    }
}
