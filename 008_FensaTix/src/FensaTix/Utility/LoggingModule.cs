/*
 * Sends log records over HTTP to a service whose base URL is given to the constructor. Each
 * CreateLog overload chooses a LogType. UserActivityLog passes the enum itself to the overload
 * that posts to api/v2/Logging/Log. Every other overload passes the enum's Description text as a
 * topic to Logging/CreateKafkaLog. Both SentPost methods serialize the record with Json.NET and
 * post it synchronously. If that throws, they mark the response as an error and send an alert to a
 * second service. CreateLog discards the response, so callers never see the outcome.
 */
using LoggingManagers.Helper;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;
using System;

namespace FensaTix.Utility
{
    public class LoggingModule
    {
        /// <summary>
        /// Paths are appended with no separator, so the base must end in '/': a base of "X/" gives
        /// "X/Logging/CreateKafkaLog?=".
        /// </summary>
        private string url = "";
        public LoggingModule(string DataManUrl)
        {
            url = DataManUrl;
        }
        public void CreateLog(DeviceActivityLog deviceActivityLog)
        {
            var topic = LogType.DeviceActivityLog.GetEnumDescription();
            SentPost(topic, deviceActivityLog);
        }
        public void CreateLog(DeviceProductionLog deviceProductionLog)
        {
            var topic = LogType.DeviceProductionLog.GetEnumDescription();
            SentPost(topic, deviceProductionLog);
        }
        public void CreateLog(ComponentActivityLog componentActivityLog)
        {
            var topic = LogType.ComponentActivityLog.GetEnumDescription();
            SentPost(topic, componentActivityLog);
        }
        public void CreateLog(SageActivityLog sageActivityLog)
        {
            var topic = LogType.SageActivityLog.GetEnumDescription();
            SentPost(topic, sageActivityLog);
        }
        public void CreateLog(SageJobStatusLog sageJobStatusLog)
        {
            var topic = LogType.SageJobStatusLog.GetEnumDescription();
            SentPost(topic, sageJobStatusLog);
        }
        public void CreateLog(ExceptionLog exceptionLog)
        {
            var topic = LogType.ExceptionLog.GetEnumDescription();
            SentPost(topic, exceptionLog);
        }
        public void CreateLog(UserActivityLog userActivityLog)
        {
            // Passing the enum rather than its Description selects the SentPost overload with the
            // other endpoint and parameter name.
            var type = LogType.UserActivityLog;
            SentPost(type, userActivityLog);
        }
        public void CreateLog(MessageLog messageLog)
        {
            var type = LogType.MessageLog.GetEnumDescription();
            SentPost(type, messageLog);
        }
        /// <summary>
        /// Posts a record under a text topic and returns the response. When the send throws, the
        /// returned response carries the exception instead.
        /// </summary>
        private IRestResponse SentPost(string topic, object payloadToDruid)
        {
            // Created before the try block so the catch block has an object to fill with error
            // details when Execute throws.
            IRestResponse response = new RestResponse();
            try
            {
                var ClientURL = url;
                var fullURL = $"{ClientURL}" + "Logging/CreateKafkaLog?=";
                var client = new RestClient(fullURL);
                client.Timeout = -1;
                var request = new RestRequest(Method.POST);
                request.AddHeader("Content-Type", "application/json");
                request.AddParameter("topic", topic, ParameterType.QueryString);
                // The record is sent as the JSON request body, so public fields such as
                // UploadedUTCDateTimeStamp are included along with the properties.
                request.AddParameter("application/json", JsonConvert.SerializeObject(payloadToDruid), ParameterType.RequestBody);
                response = client.Execute(request);
            }
            catch (Exception e)
            {
                // These three lines are the only error report the caller of SentPost receives. The
                // alert below is a separate side effect.
                response.ResponseStatus = ResponseStatus.Error;
                response.ErrorMessage = e.Message;
                response.ErrorException = e;
                // The alert message holds a fixed tag plus the full exception text, including its
                // stack trace, with MessageType 0 and empty ChannelDetails.
                var tmpData = new JObject();
                tmpData["Message"] = "SentPost[LoggingModule.dll]" + e.ToString();
                tmpData["MessageType"] = 0;
                tmpData["ChannelDetails"] = "";

                // The alert address comes from a server setting keyed "CentralControlPanelAPIUrl".
                // Trailing slashes are trimmed so "X/" becomes "X/api/action/SendMessageV2"
                // without a double slash.
                var client_csm = new RestClient(DataManagerAPI.Helpers.Utility.GetThisServerDataManagerHostAddress("CentralControlPanelAPIUrl").TrimEnd('/') + "/api/action/SendMessageV2");
                client_csm.Timeout = -1;
                var request_csm = new RestRequest(Method.GET);
                request_csm.AddHeader("Content-Type", "application/json");
                var body_csm = tmpData;
                request_csm.AddParameter("application/json", body_csm, ParameterType.RequestBody);
                // This call is not wrapped in a try block, so an exception thrown here propagates
                // out of SentPost and CreateLog. Its response is not checked.
                IRestResponse response_csm = client_csm.Execute(request_csm);
            }

            return response;
        }
        /// <summary>
        /// Same flow as the topic overload, except it posts to api/v2/Logging/Log and passes the
        /// enum value itself as the "type" query parameter.
        /// </summary>
        private IRestResponse SentPost(LogType type, object payloadToDruid)
        {
            IRestResponse response = new RestResponse();
            try
            {
                var ClientURL = url;
                var fullURL = $"{ClientURL}" + "api/v2/Logging/Log?=";
                var client = new RestClient(fullURL);
                client.Timeout = -1;
                var request = new RestRequest(Method.POST);
                request.AddHeader("Content-Type", "application/json");
                request.AddParameter("type", type, ParameterType.QueryString);
                request.AddParameter("application/json", JsonConvert.SerializeObject(payloadToDruid), ParameterType.RequestBody);
                response = client.Execute(request);
            }
            catch (Exception e)
            {
                response.ResponseStatus = ResponseStatus.Error;
                response.ErrorMessage = e.Message;
                response.ErrorException = e;
                var tmpData = new JObject();
                tmpData["Message"] = "SentPost[LoggingModule.dll]" + e.ToString();
                tmpData["MessageType"] = 0;
                tmpData["ChannelDetails"] = "";

                var client_csm = new RestClient(DataManagerAPI.Helpers.Utility.GetThisServerDataManagerHostAddress("CentralControlPanelAPIUrl").TrimEnd('/') + "/api/action/SendMessageV2");
                client_csm.Timeout = -1;
                var request_csm = new RestRequest(Method.GET);
                request_csm.AddHeader("Content-Type", "application/json");
                var body_csm = tmpData;
                request_csm.AddParameter("application/json", body_csm, ParameterType.RequestBody);
                IRestResponse response_csm = client_csm.Execute(request_csm);
            }

            return response;
        }
    }
}
