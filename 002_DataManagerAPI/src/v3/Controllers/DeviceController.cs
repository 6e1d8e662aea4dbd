/*
 * Serves device lookup, activation, deactivation, Wi-Fi settings, pathmap status and heartbeats
 * under api/v3/Device. The two aliased managers split the work. Activation, deactivation and
 * heartbeats go to the FensaTix.Domain.Services manager. Lookup, the three Wi-Fi settings and
 * pathmap status go to the v3 manager. Each action makes one manager call and turns any exception
 * into a 400 carrying the exception message.
 */
using System;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Authorization;
using FensaTix.Domain.Services;
using Newtonsoft.Json.Linq;
using VelbeMex.ViewModel;
using Service.ViewModel;
using FensaTix.v3.Domain.Objects;
// aliases needed because DeviceManager exists in two namespaces
using ApiManager = FensaTix.v3.Domain.Services.DeviceManager;
using ActivateDeactivateService = FensaTix.Domain.Services.DeviceManager;

namespace DataManagerAPI.v3.Controllers
{
    [ApiController]
    [Route("api/v3/[action]")]
    public class DeviceController : ControllerBase
    {
        /// <summary>
        /// This is the older-namespace manager, used only for activation, deactivation and
        /// heartbeat updates.
        /// </summary>
        private readonly ActivateDeactivateService _deviceManager;
        /// <summary>
        /// This is the v3 manager, used for device lookup, the Wi-Fi settings and pathmap status.
        /// </summary>
        private readonly ApiManager _v3DeviceManager;
        public DeviceController(){
            _deviceManager = new ActivateDeactivateService();
            _v3DeviceManager = new ApiManager();
        }

        [HttpGet]
        [AllowAnonymous]
        [ActionName("Device/{deviceSerial}")]
        public IActionResult GetDevice([FromRoute]string deviceSerial){
            try{
                Device device = _v3DeviceManager.GetDevice(deviceSerial);
                return Ok(device);
            }
            catch(Exception e){
                return BadRequest(e.Message);
            }
        }

        [HttpPost]
        [AllowAnonymous]
        [ActionName("Device/{deviceSerial}/Activate")]
        public IActionResult ActivateDevice([FromRoute] string deviceSerial){
            try{
                _deviceManager.ActivateDevice(deviceSerial);
                return Ok();
            }
            catch(Exception e){
                return BadRequest(e.Message);
            }
        }

        [HttpPost]
        [AllowAnonymous]
        [ActionName("Device/{deviceSerial}/Deactivate")]
        public IActionResult DeactivateDevice([FromRoute] string deviceSerial){
            try{
                _deviceManager.DeactivateDevice(deviceSerial);
                return Ok();
            }
            catch(Exception e){
                return BadRequest(e.Message);
            }
        }

        [HttpPost]
        [AllowAnonymous]
        [ActionName("Device/{deviceSerial}/Settings/WifiCounting")]
        public IActionResult WifiCounting([FromRoute]string deviceSerial, [FromBody]JToken requestBody){
            try{
                _v3DeviceManager.WifiCounting(deviceSerial, requestBody);
                return Ok();
            }
            catch(Exception e){
                return BadRequest(e.Message);
            }
        }

        [HttpPost]
        [AllowAnonymous]
        [ActionName("Device/{deviceSerial}/Settings/WifiSSID")]
        public IActionResult WifiSSID([FromRoute]string deviceSerial, [FromBody]JToken requestBody){
            try{
                _v3DeviceManager.WifiSSID(deviceSerial, requestBody);
                return Ok();
            }
            catch(Exception e){
                return BadRequest(e.Message);
            }
        }

        [HttpPost]
        [AllowAnonymous]
        [ActionName("Device/{deviceSerial}/Settings/WifiModule")]
        public IActionResult WifiModule([FromRoute]string deviceSerial, [FromBody]JToken requestBody){
            try{
                _v3DeviceManager.WifiModule(deviceSerial, requestBody);
                return Ok();
            }
            catch(Exception e){
                return BadRequest(e.Message);
            }
        }

        [HttpPost]
        [AllowAnonymous]
        [ActionName("Device/{deviceSerial}/UpsertPathmapStatus")]
        public IActionResult UpsertPathmapStatus(DevicePathmapStatusUpdateRequestVM devicePathmapStatusUpdateRequestVM){
            try{
                _v3DeviceManager.UpsertPathmapStatus(devicePathmapStatusUpdateRequestVM);
                return Ok();
            }
            catch(Exception e){
                return BadRequest(e.Message);
            }
        }

        [HttpPost]
        [AllowAnonymous]
        [ActionName("Device/Heartbeat")]
        public IActionResult Heartbeat([FromBody]UpdateDeviceHeartbeatVM updateDeviceHeartbeatVM){
            try {
                _deviceManager.UpdateHeartbeat(updateDeviceHeartbeatVM);
            return Ok();
            }
            catch(Exception e){
                return BadRequest(e.Message);
            }
        }

    }
}
