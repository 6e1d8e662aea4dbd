/*
 * Looks up a server by its serverGuid through the controller's ServerManager and replies 200 with
 * the Server, or 400 with the exception message.
 */
using Microsoft.AspNetCore.Mvc;
using FensaTix.v3.Domain.Services;
using FensaTix.v3.Domain.Objects;
using System;
using Microsoft.AspNetCore.Authorization;

namespace DataManagerAPI.v3.Controllers
{
    [Route("api/v3/[action]")]
    [ApiController]
    public class ServerController : ControllerBase
    {
        private readonly ServerManager _serverManager;

        public ServerController()
        {
            _serverManager = new ServerManager();
        }

        /// <summary>
        /// serverGuid has no route token, so this POST reads it from the query string.
        /// </summary>
        [HttpPost, AllowAnonymous, ActionName("Server/GetServer")]
        public IActionResult GetServer(string serverGuid)
        {
            try
            {
                Server server = _serverManager.GetServer(serverGuid);
                return Ok(server);
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }
    }
}
