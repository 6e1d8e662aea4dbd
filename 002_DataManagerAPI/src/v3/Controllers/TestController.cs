/*
 * Exposes two GET diagnostics at api/v3/Test/TestIAMModule and api/v3/Test/TestLoggingModule; the
 * route is built from the controller and method names because no ActionName is set. Each passes
 * its optional requestLibrary query value to TestManager and returns the result as 200, or the
 * exception message as 400.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using FensaTix.v3.Domain.Services;
using System;

namespace DataManagerAPI.v3.Controllers
{
    [Route("api/v3/[Controller]/[action]")]
    [ApiController]
    public class TestController : ControllerBase
    {
        private readonly TestManager testManager;

        public TestController()
        {
            this.testManager = new TestManager();
        }

        [AllowAnonymous]
        [HttpGet]
        public IActionResult TestIAMModule([FromQuery] int requestLibrary = 0)
        {
            try
            {
                return Ok(testManager.TestIAMModule(requestLibrary));
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }

        [AllowAnonymous]
        [HttpGet]
        public IActionResult TestLoggingModule([FromQuery] int requestLibrary = 0)
        {
            try
            {
                return Ok(testManager.TestLoggingModule(requestLibrary));
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }
    }
}
