/*
 * Accepts log and job messages over anonymous POST actions and hands them to GeneralLogService.
 * One action writes a log entry per string, one passes JSON to CreateLogKafka with a topic, and
 * one passes JSON to CreateJob with a topic and waits for its result. All three answer with an
 * ApiResponse and set status 500 with the exception message when something throws inside their try
 * block.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using DataManagerAPI.ViewModels;
using DataManagerAPI.Service;
using DataManagerAPI.Databases.RetailCamControlPanel;
using Microsoft.EntityFrameworkCore;
using DataManagerAPI.Helpers;
using DataManagerAPI.EnumItem;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Microsoft.AspNetCore.Authorization;
using JsonSerializer = System.Text.Json.JsonSerializer;
using ApiResponse = VelbeMex.ViewModel.ApiResponse;

namespace DataManagerAPI.Controllers
{
    [ApiController]
    [Route("[controller]/[action]")]
    public class LoggingController : ControllerBase
    {
        /// <summary>
        /// Created in the constructor with no arguments and shared by all three actions of one
        /// controller instance.
        /// </summary>
        private readonly GeneralLogService generalLogService;

        public LoggingController()
        {
            generalLogService = new GeneralLogService();
        }

        [AllowAnonymous]
        [HttpPost]
        public ApiResponse CreateLog(List<string> bodyJson)
        {
            ApiResponse apiResponse = new ApiResponse();

            try
            {
                ResponseVM responseVM = new ResponseVM();

                // request body validation
                if (bodyJson != null)
                {
                    // Each entry is logged as a ProductionLog under the "Component Review" label
                    // with this action's descriptor; the tasks are not awaited, so the response
                    // returns before the writes finish and does not reflect their outcome.
                    bodyJson.ForEach(x =>
                    {
                        // Backslashes are stripped before logging, so {\"a\":1} becomes {"a":1};
                        // reassigning x changes only the lambda's local copy, not the list.
                        x = x.Replace(@"\", string.Empty);
                        // new log into database
                        Task<bool> logTask =
                            generalLogService.CreateLog(LogType.ProductionLog, 0, "Component Review", x, string.Empty, ControllerContext.ActionDescriptor);
                    });

                }
                else
                {
                    responseVM.IsSuccessful = false;
                    responseVM.ErrorMessage = "Invalid attribute provided.";
                }
            }
            catch (Exception ex)
            {
                apiResponse.Status = (int)System.Net.HttpStatusCode.InternalServerError;
                apiResponse.Error = ex.Message;
            }

            return apiResponse;
        }

        [AllowAnonymous]
        [HttpPost]
        public ApiResponse CreateKafkaLog(string topic, [FromBody] Object bodyJson)
        {
            ApiResponse apiResponse = new ApiResponse();
            // Serialization happens before the try, so an exception here does not become a 500
            // ApiResponse.
            var jsonString = bodyJson.Serialize();
            try
            {
                ResponseVM responseVM = new ResponseVM();

                // request body validation
                if (jsonString != null)
                {
                    // Carriage returns and line feeds are removed so the JSON goes out as a single
                    // line; the returned task is not awaited and its bool result is not checked.
                    var newJsonString = jsonString.Replace("\n" , "").Replace("\r", "");
                    Task<bool> result = generalLogService.CreateLogKafka(topic, newJsonString);
                }
                else
                {
                    responseVM.IsSuccessful = false;
                    responseVM.ErrorMessage = $"jsonString null.";
                }
            }
            catch (Exception ex)
            {
                apiResponse.Status = (int)System.Net.HttpStatusCode.InternalServerError;
                apiResponse.Error = ex.Message;
            }

            return apiResponse;
        }

        [AllowAnonymous]
        [HttpPost]
        public ApiResponse CreateJobPulsar(string topic, [FromBody] Object bodyJson)
        {
            ApiResponse apiResponse = new ApiResponse();
            var jsonString = bodyJson.Serialize();
            try
            {
                ResponseVM responseVM = new ResponseVM();

                // request body validation
                if (jsonString != null)
                {
                    var newJsonString = jsonString.Replace("\n", "").Replace("\r", "");
                    // Unlike CreateKafkaLog, this blocks until the job call finishes;
                    // GetAwaiter().GetResult() rethrows the task's own exception rather than an
                    // AggregateException, so the catch below records the original message.
                    bool result = generalLogService.CreateJob(topic, newJsonString).GetAwaiter().GetResult();
                    // A false result becomes a 500 with a fixed message; true leaves apiResponse
                    // as constructed.
                    if (!result)
                    {
                        apiResponse.Status = (int)System.Net.HttpStatusCode.InternalServerError;
                        apiResponse.Error = "Job creation failed.";
                    }
                }
                else
                {
                    responseVM.IsSuccessful = false;
                    responseVM.ErrorMessage = $"jsonString null.";
                }
            }
            catch (Exception ex)
            {
                apiResponse.Status = (int)System.Net.HttpStatusCode.InternalServerError;
                apiResponse.Error = ex.Message;
            }

            return apiResponse;
        }
    }
}
