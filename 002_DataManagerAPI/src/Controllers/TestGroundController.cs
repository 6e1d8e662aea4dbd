/*
 * Provides three anonymous POST actions that shape their JSON input inside an ApiResponse.
 * FlogoEvaluate returns a fixed object whose only input-driven field is Breached, copied from the
 * input. The two action endpoints return the input with one extra property naming the action. Any
 * conversion failure becomes status 500 with exception details.
 */
using System;
using System.Threading.Tasks;
using DataManagerAPI.Helpers;
using DataManagerAPI.ViewModels;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using VelbeMex.ViewModel;

namespace DataManagerAPI.Controllers {

    [ApiController]
    [Route ("[controller]/[action]")]
    public class TestGroundController : ControllerBase {
        public TestGroundController () {}

        [AllowAnonymous]
        [HttpPost]
        public async Task<JsonResult> FlogoEvaluate (object obj) {
            var response = new ApiResponse ();
            try {
                // Converting the body to a JObject lets the indexer below read Breached. If the
                // property is missing, the indexer yields null, and that null is returned.
                JObject input = JObject.FromObject (obj);
                // Apart from Breached, every field is a constant, so the output changes only with
                // the input's Breached value.
                response.Data = new {

                    date_range = "Company device storage daily summary",
                        cameraMovement = 4,
                        count = 227,
                        deviceName = "adminCompany1",
                        deviceStatus = 1,
                        deviceSubStatus = 1,
                        diskSizeInBytes = 384,
                        diskSizeInGB = "HC05",
                        freeSpaceInBytes = 2,
                        freeSpacePercentage = "number",
                        freeSpaceRaw = 2,
                        freeSpaceTimeLeft = "hour",
                        imageResolution = 0,
                        impactfulSensitivity = 193,
                        usedSpacePercentage = 2,
                        Breached = input["Breached"],
                        name = "",

                };
            } catch (Exception e) {
                // This is only reached when the conversion or property access throws. The success
                // path sets no status here.
                response.Status = 500;
                response.Error = VariableExtension.GetExceptionDetails (e);
            }

            return response.ToJsonResult ();
        }

        [AllowAnonymous]
        [HttpPost]
        public async Task<JsonResult> FlogoAction1 (object inputPayload) {
            var response = new ApiResponse ();
            try {
                JObject modifiedObj = JObject.FromObject (inputPayload);
                // Adds or overwrites a modifiedObj property set to this action's name, so the
                // response shows which action handled the payload.
                modifiedObj["modifiedObj"] = "FlogoAction1";
                response.Data = modifiedObj;
            } catch (Exception e) {
                response.Status = 500;
                response.Error = VariableExtension.GetExceptionDetails (e);
            }
            return response.ToJsonResult ();
        }

        [AllowAnonymous]
        [HttpPost]
        public async Task<JsonResult> FlogoAction2 (object inputPayload) {
            var response = new ApiResponse ();
            try {
                JObject modifiedObj = JObject.FromObject (inputPayload);
                // Works like FlogoAction1 apart from the marker value. For example, an input of
                // {"a":1} returns {"a":1,"modifiedObj":"FlogoAction2"}.
                modifiedObj["modifiedObj"] = "FlogoAction2";
                response.Data = modifiedObj;
            } catch (Exception e) {
                response.Status = 500;
                response.Error = VariableExtension.GetExceptionDetails (e);
            }
            return response.ToJsonResult ();
        }
    }
}
