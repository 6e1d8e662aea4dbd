/*
 * Adds, deletes and edits user comments by passing the route Id or the request body to one
 * UserCommentManager created per controller instance. Success returns an empty 200, because the
 * manager calls are used only for their effect. Any exception becomes a 400 carrying just its
 * message.
 */
using VelbeMex.ViewModel;
using DataManagerAPI.Service;
using FensaTix.v3.Domain.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using System;

namespace DataManagerAPI.Controllers
{
    [AllowAnonymous]
    [ApiController]
    [Route("api/v3/[action]")]

    public class UserCommentController : ControllerBase
    {
        private UserCommentManager _userCommentManager;
        public UserCommentController()
        {
            _userCommentManager = new UserCommentManager();
        }

        [AllowAnonymous]
        [HttpPost]
        [ActionName("UserComment")]
        public IActionResult UserComment([FromBody] UserCommentsVM userCommentsVM)
        {
            try
            {
                _userCommentManager.AddComment(userCommentsVM);
                return Ok();
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }

        /// <summary>
        /// Answers DELETE api/v3/UserComment/{Id}; the Id is taken from the route only.
        /// </summary>
        [AllowAnonymous]
        [HttpDelete]
        [ActionName("UserComment/{Id}")]
        public IActionResult DeleteEventType([FromRoute] long Id)
        {
            try
            {
                _userCommentManager.RemoveComment(Id);
                return Ok();
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }

        /// <summary>
        /// The {Id} segment must appear in the URL for this POST to match, but it is bound to no
        /// parameter, so only the body reaches EditComment.
        /// </summary>
        [AllowAnonymous]
        [HttpPost]
        [ActionName("UserComment/{Id}")]
        public IActionResult EditEventType([FromBody] UserCommentsVM userCommentsVM)
        {
            try
            {
                _userCommentManager.EditComment(userCommentsVM);
                return Ok();
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }
    }
}
