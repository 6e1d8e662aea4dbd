/*
 * Accepts a data-patching request and hands it to a DataManupulationManager. It answers 200 when
 * the call returns and 400 with the exception message when it throws.
 */
using System;
using VelbeMex.ViewModel;
using FensaTix.v3.Domain.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

namespace DataManagerAPI.v3.Controllers
{
    [Route("api/v3/[action]")]
    [ApiController]
    public class DataManupulationController : ControllerBase
    {
        private readonly DataManupulationManager _dataManupulationManager;

        public DataManupulationController(){
            _dataManupulationManager = new DataManupulationManager();
        }

        [AllowAnonymous]
        [HttpPost]
        [ActionName("DataManupulation/PatchData")]
        public IActionResult PatchData(DataPacthingVM dataPacthingVM){
            try {
                _dataManupulationManager.PatchData(dataPacthingVM);
                return Ok();
            }
            catch (Exception e) {
                return BadRequest(e.Message);
            }
        } 
    }
}
