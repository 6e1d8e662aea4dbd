/*
 * Serves one read-only endpoint, api/v3/Role/{roleName}/Permissions, which passes the route's role
 * name to a newly built RoleManager and returns its permissions as 200, or the exception message
 * as 400.
 */
using FensaTix.v3.Domain.Objects;
using FensaTix.v3.Domain.Services;
using VelbeMex.ViewModel;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Authorization;
using System;

namespace DataManagerAPI.v3.Controllers
{
    [ApiController]
    [Route("api/v3/[action]")]
    public class RoleController : ControllerBase
    {
        [HttpGet, AllowAnonymous, ActionName("Role/{roleName}/Permissions")]
        public IActionResult GetRolePermissionsByName([FromRoute] string roleName)
        {
            try
            {
                return Ok(new RoleManager().GetRolePermissionsByName(roleName));
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }
    }
}
