/*
 * Two anonymous POST actions pass a job ID or connection ID to the static
 * ClientServer_AirbyteManager and return its view model unchanged. Exceptions are not caught here,
 * so they reach the framework's error handling.
 */
using FensaTix.Service;
using Service.ViewModel;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using System.Threading.Tasks;

namespace DataManagerAPI.Controllers
{
    [ApiController]
    [Route("[controller]/[action]")]
    public class AirbyteController : ControllerBase
    {
        [HttpPost]
        [AllowAnonymous]
        public async Task<AirbyteJobVM> GetAirbyteJob(long jobId)
        {
            return await ClientServer_AirbyteManager.GetAirbyteJob(jobId);
        }
		
        [HttpPost]
        [AllowAnonymous]
        public async Task<AirbyteConnectionVM> GetAirByteConnection(string connectionId)
        {
            return await ClientServer_AirbyteManager.GetConnection(connectionId);
        }
    }
}
