/*
 * Handles user device registration and a user's accessible pages and role under api/v3/User/....
 * The controller keeps a UserManager and a PageManager per instance and builds a RoleManager when
 * it needs one. The page and role actions wrap the route's userId in a new User before calling a
 * manager. Successes return 200, with a body only for the page query, and exceptions become 400
 * with their message.
 */
using Microsoft.AspNetCore.Mvc;
using FensaTix.v3.Domain.Services;
using VelbeMex.ViewModel;
using System;
using FensaTix.v3.Domain.Objects;
using Microsoft.AspNetCore.Authorization;

namespace DataManagerAPI.v3.Controllers
{
    [Route("api/v3/[action]")]
    [ApiController]
    public class UserController : ControllerBase
    {
        private readonly UserManager _user_manager;
        private readonly PageManager _pageManager;

        public UserController()
        {
            _user_manager = new UserManager();
            _pageManager = new PageManager();
        }

        /// <summary>
        /// Register and unregister take the same UserDeviceVM body and differ only in which
        /// UserManager method receives it.
        /// </summary>
        [AllowAnonymous, HttpPost, ActionName("User/RegisterUserDevice")]
        public IActionResult RegisterUserDevice(UserDeviceVM userDeviceVM)
        {
            try
            {
                _user_manager.RegisterUserDevice(userDeviceVM);
                return Ok();
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }

        [AllowAnonymous, HttpPost, ActionName("User/UnregisterUserDevice")]
        public IActionResult UnregisterUserDevice(UserDeviceVM userDeviceVM)
        {
            try
            {
                _user_manager.UnregisterUserDevice(userDeviceVM);
                return Ok();
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }

        [HttpGet, AllowAnonymous, ActionName("User/{userId}/AccessiblePages")]
        public IActionResult GetUserAccessiblePages([FromRoute] long userId)
        {
            try
            {
                User user = new User(userId);
                return Ok(_pageManager.GetUserAccessiblePages(user));
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }

        /// <summary>
        /// Both lists go to the manager in one call, e.g. PageIdsToAdd [4] and PageIdsToRemove [2]
        /// for the same user; a GET on the same route reads the pages back.
        /// </summary>
        [HttpPost, AllowAnonymous, ActionName("User/{userId}/AccessiblePages")]
        public IActionResult SetUserAccessiblePages([FromRoute] long userId, SetAccessiblePagesVM setAccessiblePagesVM)
        {
            try
            {
                User user = new User(userId);
                _pageManager.SetUserAccessiblePages(user, setAccessiblePagesVM.PageIdsToAdd, setAccessiblePagesVM.PageIdsToRemove);
                return Ok();
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }

        /// <summary>
        /// This GET calls PatchUserRole on a newly built RoleManager with a User made from the
        /// route id and returns an empty 200.
        /// </summary>
        [HttpGet, AllowAnonymous, ActionName("User/{userId}/PatchRole")]
        public IActionResult PatchUserRole([FromRoute] long userId)
        {
            try
            {
                User user = new User(userId);
                new RoleManager().PatchUserRole(user);
                return Ok();
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }
    }
}
