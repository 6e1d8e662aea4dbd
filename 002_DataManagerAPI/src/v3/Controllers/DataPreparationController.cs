/*
 * Starts data preparation from a posted request and patches data for a job named in the route.
 * Each action makes a single call to one DataPreparationManager. Neither action returns data:
 * success is an empty 200 and any exception becomes a 400 with its message.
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
    public class DataPreparationController : ControllerBase
    {
        private readonly DataPreparationManager _dataPreparationManager;

        public DataPreparationController() {
            _dataPreparationManager = new DataPreparationManager();
        }

        [AllowAnonymous]
        [HttpPost]
        [ActionName("DataPreparation/PrepareData")]
        public IActionResult PrepareData(DataPreparationVM dataPreparationVM) {
            try {
                _dataPreparationManager.PrepareData(dataPreparationVM);
                return Ok();
            }
            catch(Exception e) {
                return BadRequest(e.Message);
            }
        }

        [AllowAnonymous]
        [HttpPost]
        [ActionName("DataPreparation/PatchData/{jobId}")]
        public IActionResult PatchData([FromRoute] string jobId) {
            try {
                _dataPreparationManager.PatchData(jobId);
                return Ok();
            }
            catch(Exception e) {
                return BadRequest(e.Message);
            }
        } 
        
    }
}
