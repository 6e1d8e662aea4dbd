/*
 * Handles two kinds of notification endpoints. Washroom notifications are scheduled and cancelled
 * as runs of the Airflow DAG schedule_washroom_notification. Scheduling builds a run id from the
 * timestamp and area id, and when Airflow reports a logical-date conflict it retries one
 * millisecond later. The final run id is returned as Data, and cancellation later takes that value
 * as dagRunId. The other actions read a user id from the AToken header, or pass view models
 * straight to NotificationService or PasswordChangeService. Outcomes are reported in the
 * ApiResponse's Status, Error and Message fields.
 */
using DataManagerAPI.Helpers;
using DataManagerAPI.ViewModels;
using ApiResponse = VelbeMex.ViewModel.ApiResponse;
using FensaTix.DomainObject;
using FensaTix.DomainObject.ViewModel;
using FensaTix.Service;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace DataManagerAPI.Controllers
{
    [AllowAnonymous]
    [ApiController]
    [Route("[controller]/[action]")]
    public class NotificationController : ControllerBase
    {
        private readonly PasswordChangeService _passwordChangeService;
        private readonly NotificationService _notificationService;

        /// <summary>
        /// Both services are constructed directly here, not supplied by the container.
        /// </summary>
        public NotificationController()
        {
            _passwordChangeService = new PasswordChangeService();
            _notificationService = new NotificationService();
        }

        /// <summary>
        /// Requires AreaId, Timestamp (milliseconds since the Unix epoch, UTC) and EmailTemplateId
        /// in the body. RecipientId and RecipientGroupId are optional and are sent as null when
        /// missing or empty.
        /// </summary>
        [AllowAnonymous]
        [HttpPost]
        public ApiResponse ScheduleWashroomNotification([FromBody] JToken requestBody)
        {
            ApiResponse response = new();
            try
            {
                string AccessToken = (string)this.Request.Headers["AccessToken"];
                string AToken = (string)this.Request.Headers["AToken"];
                // A null result means the two headers did not decode to a token; the request is
                // answered with 401 and nothing is scheduled.
                AccessToken accessTokenVM = Utility.DecryptHexAccessToken(AccessToken, AToken);

                if (accessTokenVM is null)
                {
                    response.Status = 401;
                    response.Error = "Unauthorized.";
                    response.Message = "Invalid Access Token.";
                }
                else if (requestBody["AreaId"].IsNullOrEmpty()
                    || requestBody["Timestamp"].IsNullOrEmpty()
                    || requestBody["EmailTemplateId"].IsNullOrEmpty())
                {
                    response.Status = 400;
                    response.Error = "BadRequest.";
                    response.Message = "Invalid Body.";
                }
                else
                {
                    // ToObject<long> throws on a non-numeric Timestamp, which ends in the 502
                    // branch.
                    long timestamp = requestBody["Timestamp"].ToObject<long>();
                    string isoDateTime;
                    bool conflict = false;
                    do
                    {
                        // The date is rebuilt from the epoch on every pass, so a retried timestamp
                        // yields a new logical date. For example, 1500 gives the epoch plus 1.5 s,
                        // printed with six fractional digits and an offset suffix.
                        DateTime unixEpochStart = new(1970, 01, 01, 00, 00, 00, 00, DateTimeKind.Utc);
                        unixEpochStart = unixEpochStart.AddMilliseconds(timestamp);
                        isoDateTime = unixEpochStart.ToString("yyyy-MM-dd HH:mm:ss.ffffffzzz");

                        // The first argument is the run id, '<timestamp>_<AreaId>'; for example,
                        // timestamp 1500 and area 7 give '1500_7'. The second argument is the
                        // logical date built above.
                        var request = new ConfigurationVM<string, string, AreaNotificationRequestVM>(
                           $"{timestamp.ToString()}_{requestBody["AreaId"]?.ToString()}",
                           isoDateTime,
                           new AreaNotificationRequestVM(
                               requestBody["AreaId"].ToString(),
                               requestBody["RecipientId"].IsNullOrEmpty() ? null : requestBody["RecipientId"].ToString(),
                               requestBody["RecipientGroupId"].IsNullOrEmpty() ? null : requestBody["RecipientGroupId"].ToString(),
                               requestBody["EmailTemplateId"].ToString())
                       );

                        ResponseVM dagResponse = Utility.TriggerAirflowDAG("schedule_washroom_notification", request.Serialize());
                        // The DAG message is parsed as JSON whatever the outcome, so a message
                        // that is not JSON throws and ends in the 502 branch.
                        JToken dagResponseMessageJSON = Newtonsoft.Json.JsonConvert.DeserializeObject<JToken>(dagResponse.Message);

                        // There are three outcomes. Success ends the loop, a matching conflict
                        // retries, and anything else throws.
                        if (dagResponse.IsSuccessful)
                        {
                            conflict = false;
                        }
                        else if (!dagResponse.IsSuccessful
                            && dagResponseMessageJSON["title"].ToString().Equals("Conflict")
                            && dagResponseMessageJSON["detail"].ToString().Contains($"DAGRun with DAG ID: 'schedule_washroom_notification' and DAGRun logical date: '{isoDateTime.Substring(0, 19)}"))
                        {
                            // A conflict counts only when the title is 'Conflict' and the detail
                            // names this DAG and the same logical date to the second, which is the
                            // first 19 characters of isoDateTime. Two requests for area 7 at 1500
                            // therefore end as runs '1500_7' and '1501_7'.
                            timestamp = timestamp + 1;
                            conflict = true;
                        }
                        else
                        {
                            // This ends the loop through the catch, which reports 502 with the
                            // processed DAG message.
                            throw new Exception(dagResponse.Message);
                        }
                    } while (conflict == true);

                    response.Status = 200;
                    response.Message = "OK";
                    // Rebuilt from the final timestamp, so it matches the run id of the last,
                    // successful trigger.
                    response.Data = $"{timestamp.ToString()}_{requestBody["AreaId"]?.ToString()}";
                }
            }
            catch (Exception ex)
            {
                response.Status = 502;
                response.Error = "Bad Gateway";
                response.Message = Utility.ProcessExceptionDetails(ex);
            }
            return response;
        }

        /// <summary>
        /// Deletes the run named by dagRunId, the value that ScheduleWashroomNotification returned
        /// as Data. A run Airflow reports as not found still gets status 200, with a message saying
        /// the id doesn't exist, so cancelling twice is not treated as an error.
        /// </summary>
        [AllowAnonymous]
        [HttpPost]
        public ApiResponse CancelWashroomNotification([FromBody] JToken requestBody)
        {
            ApiResponse response = new();
            try
            {
                string AccessToken = (string)this.Request.Headers["AccessToken"];
                string AToken = (string)this.Request.Headers["AToken"];
                AccessToken accessTokenVM = Utility.DecryptHexAccessToken(AccessToken, AToken);

                if (accessTokenVM is null)
                {
                    response.Status = 401;
                    response.Error = "Unauthorized";
                    response.Message = "Invalid Access Token.";
                }
                else if (requestBody["dagRunId"].IsNullOrEmpty())
                {
                    response.Status = 400;
                    response.Error = "BadRequest";
                    response.Message = "Invalid Body.";
                }
                else
                {
                    ResponseVM dagResponse = Utility.DeleteAirflowDag("schedule_washroom_notification", requestBody["dagRunId"].ToString());
                    // As in scheduling, the message must parse as JSON, or the 502 branch is
                    // taken.
                    JToken dagResponseMessageJSON = Newtonsoft.Json.JsonConvert.DeserializeObject<JToken>(dagResponse.Message);

                    if (dagResponse.IsSuccessful)
                    {
                        response.Message = "OK";
                    }
                    else if (!dagResponse.IsSuccessful
                          && dagResponseMessageJSON["title"].ToString().Equals("Not Found")
                          && dagResponseMessageJSON["detail"].ToString().Equals(string.Format("DAGRun with DAG ID: 'schedule_washroom_notification' and DagRun ID: '{0}' not found", requestBody["dagRunId"])))
                    {
                        response.Message = string.Format("DagRun ID: '{0}' doesn't exist", requestBody["dagRunId"]);
                    }
                    else
                    {
                        throw new Exception(dagResponse.Message);
                    }
                    // Reached only from the success and not-found branches, because the other
                    // branch has thrown.
                    response.Status = 200;
                }
            }
            catch (Exception ex)
            {
                response.Status = 502;
                response.Error = "Bad Gateway";
                response.Message = Utility.ProcessExceptionDetails(ex);
            }
            return response;
        }

        /// <summary>
        /// limit and offset bind from the query string and pass straight to the service for paging;
        /// the user is identified only through the AToken header.
        /// </summary>
        [HttpGet]
        public ApiResponse GetNotificationList(long limit, long offset)
        {
            ApiResponse response = new();
            try
            {
                var userId = FensaTix.Utility.UserAccessUtility.GetUserId(this.Request.Headers["AToken"]);
                response.Data = _notificationService.GetNotificationList(userId, limit, offset);
            }
            catch (Exception ex)
            {
                response.Status = 500;
                response.Error = ex.Message;
                response.Message = ex.GetExceptionDetails();
            }

            return response;
        }

        [HttpGet]
        public ApiResponse GetUnreadNotificationCount()
        {
            ApiResponse response = new();
            long userId = FensaTix.Utility.UserAccessUtility.GetUserId(this.Request.Headers["AToken"]);
            try
            {

                response.Data = _notificationService.GetUnreadNotificationCount(userId);
            }
            catch (Exception ex)
            {
                response.Status = 500;
                response.Error = ex.Message;
                response.Message = ex.GetExceptionDetails();
            }

            return response;
        }

        /// <summary>
        /// On success, Status, Error and Message keep the ApiResponse defaults; only a failure
        /// fills them in.
        /// </summary>
        [HttpPost]
        public ApiResponse RemindPasswordChange(NotificationVM notificationVM)
        {
            ApiResponse response = new();
            try
            {
                _passwordChangeService.CreateNotification(notificationVM);
            }
            catch (Exception ex)
            {
                response.Status = 500;
                response.Error = ex.Message;
                response.Message = ex.GetExceptionDetails();
            }

            return response;
        }

        /// <summary>
        /// The whole list is handed to the service in one call; a failure anywhere yields a single
        /// 500 for the batch.
        /// </summary>
        [HttpPost]
        public ApiResponse MarkAsRead(List<NotificationVM> notificationVM)
        {
            ApiResponse response = new();
            try
            {
                _notificationService.MarkAsRead(notificationVM);
            }
            catch (Exception ex)
            {
                response.Status = 500;
                response.Error = ex.Message;
                response.Message = ex.GetExceptionDetails();
            }

            return response;
        }
    }
}
