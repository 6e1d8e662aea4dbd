/*
 * Builds log and job messages and either publishes them to Pulsar through
 * Utility.SendByPulsarClient or to Kafka through Utility.KafkaProduceAsync, or writes them
 * straight to repositories chosen by log type. Every method reports the outcome as a bool. The
 * overloads that take route data only pull out the controller and action names and forward them to
 * the string-based overloads. The LogType-based builders fill in defaults for empty action and
 * message values. They also embed a compact JSON copy of the core fields as RawLogData inside the
 * outer message.
 */
using System;
using System.Threading.Tasks;
using DataManagerAPI.EnumItem;
using DataManagerAPI.Helpers;
using DataManagerAPI.ViewModels;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using DotPulsar;
using System.IO;
using System.Web.Http.Routing;

using MessageId = DotPulsar.MessageId;
using Microsoft.AspNetCore.Mvc.Infrastructure;
using Microsoft.AspNetCore.Mvc.Controllers;
using System.Net.Http;
using static LoggingManagers.Helper.VariableExtension;

namespace DataManagerAPI.Service
{
    public class GeneralLogService : IGeneralLogService
    {
        public GeneralLogService()
        {
        }

        /// <summary>
        /// Sends the payload unchanged with the "job" argument and returns the response's
        /// IsSuccessful flag.
        /// </summary>
        public async Task<bool> CreateJob(string myTopic, string rawLogPayload)
        {
            ResponseWithDataVM<MessageId> response = await Utility.SendByPulsarClient(myTopic, rawLogPayload, "job");
            return response.IsSuccessful;
        }

        /// <summary>
        /// A source of 0 selects the parameterless RawLogPayload constructor; any other value is
        /// cast to UserSourceEnum. The topic is always "general-raw-log", whatever the arguments.
        /// </summary>
        public async Task<bool> CreateLog(LogType logType, int source = 0, string action = "", string actionDetails = "", string message = "", string controllerName = "", string actionName = "")
        {
            string myTopic = "";

            RawLogPayload rawLogPayload = source == 0 ? new RawLogPayload() : new RawLogPayload((UserSourceEnum)source);

            DateTime utcTimeNow = DateTime.UtcNow;
            // An empty action falls back to the enum description of logType.
            string payloadAction = action == "" ? logType.GetEnumDescription() : action;
            string payloadActionDetails = "";

            // With an empty message, the message is rebuilt from parts. For example, with
            // description D, action "", controller "Home" and action name "Index", the result is
            // "D|D|Home|Index".
            string payloaMessage = (message == "") ? logType.GetEnumDescription() + "|" + payloadAction + "|" + controllerName + "|" + actionName : message;
            rawLogPayload.Message = payloaMessage;

            // OccuredDatetime here is the string form of the UTC time. The DateTime itself goes
            // into rawLogPayload below.
            JObject rawlogs = new JObject()
            {
                ["OccuredDatetime"] = utcTimeNow.ToString(),
                ["LogType"] = logType.ToString(),
                ["Action"] = payloadAction,
                ["ActionDetails"] = actionDetails,
                ["Message"] = payloaMessage,
            };
            // Compact serialization keeps RawLogData a single-line string. The outer JSON then
            // carries it as an escaped string, not a nested object.
            string payloadRawlog = rawlogs.ToString(Newtonsoft.Json.Formatting.None);

            rawLogPayload.OccuredDatetime = utcTimeNow;
            rawLogPayload.OccuredTimestamp = utcTimeNow.ConvertToTimestamp();
            rawLogPayload.LogType = logType;
            rawLogPayload.Action = payloadAction;
            rawLogPayload.ActionDetails = actionDetails;
            rawLogPayload.Message = payloaMessage;
            rawLogPayload.RawLogData = payloadRawlog;

            // The whole RawLogPayload is serialized and sent with the "default" argument.
            string rawLogPayloadString = JsonConvert.SerializeObject(rawLogPayload);

            myTopic = "general-raw-log";
            ResponseWithDataVM<MessageId> response = await Utility.SendByPulsarClient(myTopic, rawLogPayloadString, "default");
            return response.IsSuccessful;
        }

        /// <summary>
        /// The derivation of action and message matches CreateLog, but the caller picks the topic.
        /// The result is a flat JSON object whose extra fields come from actionDetails.
        /// </summary>
        public async Task<bool> CreateLogKafka(string topic, LogType logType, int source = 0, string action = "", string actionDetails = "", string message = "", string controllerName = "", string actionName = "")
        {
            string myTopic = topic;

            RawLogPayload rawLogPayload = source == 0 ? new RawLogPayload() : new RawLogPayload((UserSourceEnum)source);

            DateTime utcTimeNow = DateTime.UtcNow;
            string payloadAction = action == "" ? logType.GetEnumDescription() : action;
            string payloadActionDetails = "";
            

            string payloaMessage = (message == "") ? logType.GetEnumDescription() + "|" + payloadAction + "|" + controllerName + "|" + actionName : message;
            rawLogPayload.Message = payloaMessage;

            // JObject.Parse below throws if a non-empty actionDetails is not a JSON object.
            // Nothing in this method catches that, so the exception reaches the caller.
            JObject rawlogs = new JObject()
            {
                ["OccuredDatetime"] = utcTimeNow.ToString(),
                ["LogType"] = logType.ToString(),
                ["Action"] = payloadAction,
                ["ActionDetails"] = actionDetails,
                ["Message"] = payloaMessage,
            };
            // actionDetails is a JSON object with ComponentSerial, Grade, Location and UpdatedBy.
            // Left at its default empty value, or without one of these keys, the field is null.
            JObject details = JObject.Parse(actionDetails == "" ? "{}" : actionDetails);
            string componentSerial = details["ComponentSerial"]?.ToString();
            string grade = details["Grade"]?.ToString();
            string location = details["Location"]?.ToString();
            string updatedBy = details["UpdatedBy"]?.ToString();
            string payloadRawlog = rawlogs.ToString(Newtonsoft.Json.Formatting.None);
            // Description repeats the raw actionDetails string. Source is the integer exactly as
            // passed, including 0.
            JObject payloadToDruid = new JObject()
                {
                    ["Action"] = payloadAction,  
                    ["ComponentSerial"] = componentSerial,
                    ["Description"] = actionDetails,
                    ["Grade"] = grade,
                    ["Location"] = location,
                    ["LogType"] = logType.ToString(),
                    ["Message"] = payloaMessage,
                    ["Source"] = source,
                    ["UpdatedBy"] = updatedBy,
                    ["OccuredDatetime"] = utcTimeNow.ToString(),
                    ["OccuredTimestamp"] = utcTimeNow.ConvertToTimestamp(),
                    ["RawLogData"] = payloadRawlog,
                };
            
            string rawLogPayloadString = JsonConvert.SerializeObject(payloadToDruid);
            // Sending is left to the string overload, which turns any produce failure into false.
            return await CreateLogKafka(myTopic, rawLogPayloadString);
        }

        public async Task<bool> CreateLogKafka(string topic, string payload){
            // The task is kept so its status can be read after the await. Exceptions from awaiting
            // are swallowed, so the result is true only when the task finished without faulting or
            // being cancelled.
            var response = Utility.KafkaProduceAsync(topic, payload);
            try
            {
                await response;
            }
            catch (Exception)
            {
            }
            return response.IsCompletedSuccessfully;
        }

        /// <summary>
        /// Skips messaging and writes through repositories. No await appears, so the work runs
        /// synchronously. Any exception, from deserialization or from a repository, yields false,
        /// and log types other than the two handled also return false.
        /// </summary>
        public async Task<bool> CreateLog(LoggingManagers.Helper.LogType type, string payload)
        {
            try
            {
                switch (type)
                {
                    case LoggingManagers.Helper.LogType.UserActivityLog:
                        var userActivityLogRepository = new FensaTix.Repository.UserActivityLogsRepository();
                        var userActivityLog = JsonConvert.DeserializeObject<FensaTix.Utility.UserActivityLog>(payload);
                        userActivityLogRepository.Create(userActivityLog);
                        return true;

                    case LoggingManagers.Helper.LogType.DeviceActivityLog:
                        FensaTix.Utility.DeviceActivityLog deviceActivityLog = JsonConvert.DeserializeObject<FensaTix.Utility.DeviceActivityLog>(payload);

                        // The payload is first read as a DeviceActivityLog only to inspect Action.
                        // For allocations it is deserialized again as a DeviceAllocationLog, so
                        // the same JSON has to fit both shapes.
                        if (deviceActivityLog.Action == LoggingManagers.Helper.Action.DeviceAllocation)
                        {
                            var deviceAllocationLogsRespository = new FensaTix.Repository.DeviceAllocationActivityLogsRepository();
                            FensaTix.Utility.DeviceAllocationLog deviceAllocationLog = JsonConvert.DeserializeObject<FensaTix.Utility.DeviceAllocationLog>(payload);
                            deviceAllocationLogsRespository.Create(deviceAllocationLog);
                            return true;
                        }
                        else
                        {
                            var deviceActivityLogsRespository = new FensaTix.Repository.DeviceActivityLogsRespository();
                            deviceActivityLogsRespository.Create(deviceActivityLog);
                            return true;
                        }

                    default:
                        return false;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// routeData defaults to null but is dereferenced, so callers must supply it. Its Values
        /// must also contain the "controller" and "action" keys.
        /// </summary>
        public async Task<bool> CreateLog(LogType logType, int source = 0, string action = "", string actionDetails = "", string message = "", System.Web.Http.Routing.IHttpRouteData routeData = null)
        {
            return await CreateLog(logType, source, action, actionDetails, message, routeData.Values["controller"].ToString(), routeData.Values["action"].ToString());
        }

        /// <summary>
        /// A ControllerActionDescriptor gives the names directly. It must also be non-null despite
        /// the default.
        /// </summary>
        public async Task<bool> CreateLog(LogType logType, int source = 0, string action = "", string actionDetails = "", string message = "", ControllerActionDescriptor routeData = null)
        {
            return await CreateLog(logType, source, action, actionDetails, message, routeData.ControllerName, routeData.ActionName);
        }

        /// <summary>
        /// Same extraction as the IHttpRouteData CreateLog overload, with the same non-null and key
        /// requirements, forwarding to the Kafka builder.
        /// </summary>
        public async Task<bool> CreateLogKafka(string topic, LogType logType, int source = 0, string action = "", string actionDetails = "", string message = "", System.Web.Http.Routing.IHttpRouteData routeData = null)
        {
            return await CreateLogKafka(topic, logType, source, action, actionDetails, message, routeData.Values["controller"].ToString(), routeData.Values["action"].ToString());
        }

        /// <summary>
        /// Same as the descriptor-based CreateLog overload, but the message goes to the caller's
        /// Kafka topic.
        /// </summary>
        public async Task<bool> CreateLogKafka(string topic, LogType logType, int source = 0, string action = "", string actionDetails = "", string message = "", ControllerActionDescriptor routeData = null)
        {
            return await CreateLogKafka(topic, logType, source, action, actionDetails, message, routeData.ControllerName, routeData.ActionName);
        }
    }
}
