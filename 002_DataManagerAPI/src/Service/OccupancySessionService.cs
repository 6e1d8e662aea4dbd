/*
 * Serves occupancy-session requests for one area id. It fetches per-minute PSO05 readings from a
 * Cube JS server over REST, upserts usage sessions and meeting summaries into the
 * RetailCamControlPanel database, and returns stored sessions and bookings together with the live
 * readings. Each public method reads a JSON request body, catches exceptions, and reports them as
 * an ApiResponse with Status 500 and the exception text. LoadOccupancySessionData calls
 * LoadRawOccupancySessionData with the same body, so both expect the same query.filters layout.
 * The two save methods share one upsert pattern inside a ReadCommitted TransactionScope, using the
 * single context the instance creates.
 */
using System;
using System.Collections.Generic;
using DataManagerAPI.Databases.RetailCamControlPanel;
using DataManagerAPI.Helpers;
using DataManagerAPI.ViewModels;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Linq;
using RestSharp;
using System.Net;
using System.Threading;
using System.Transactions;
using ApiResponse = VelbeMex.ViewModel.ApiResponse;


namespace DataManagerAPI.Service
{
    public class OccupancySessionService
    {
        /// <summary>
        /// Each instance creates and keeps one context, so entities loaded or tracked by one call
        /// stay in it for later calls on the same instance.
        /// </summary>
        private readonly RetailCamControlPanelContext retailCamControlPanelContext;
        public OccupancySessionService()
        {
            retailCamControlPanelContext = new RetailCamControlPanelContext();
        }

        /// <summary>
        /// This method loads the raw occupancy session data from Cube JS.
        /// </summary>
        /// <param name="requestBody"></param>
        /// <param name="encryptedAToken"></param>
        /// <returns></returns>
        public ApiResponse LoadRawOccupancySessionData([FromBody] JToken requestBody, string encryptedAToken)
        {
            ApiResponse response = new ApiResponse();
            try
            {
                // typeId stays 0 when no typeid filter is sent, and that 0 then goes into the Cube
                // filter.
                long typeId = 0;
                string startDateTime = "", endDateTime = "";
                // Walks every entry of query.filters. Members are matched after trimming and
                // lower-casing, unknown members are ignored, and only the first value of each is
                // read. A later filter with the same member overwrites an earlier one.
                JToken pm = requestBody["query"]["filters"];
                DateTime currentDateTime, startDateTimeData, endDateTimeData;
                for (int j = 0; j < pm.Count(); j++)
                {
                    switch (pm[j]["member"].ToString().Trim().ToLower())
                    {
                        case "typeid":
                            typeId = pm[j]["values"][0].ToObject<long>();
                            break;
                        case "startdatetime":
                            // A value such as yyyy-MM-ddTHH:mm:ss.fffZ loses its quotes, has every
                            // T turned into a space and its Z dropped. Convert.ToDateTime then
                            // reads it as a plain clock time with no UTC conversion.
                            startDateTime = pm[j]["values"][0].ToString(Formatting.None).Replace("\"", "").Replace("T", " ").Replace("Z", "");
                            break;
                        case "enddatetime":
                            endDateTime = pm[j]["values"][0].ToString(Formatting.None).Replace("\"", "").Replace("T", " ").Replace("Z", "");
                            break;
                    }
                }
                // Missing dates fall back to the day before the value
                // Utility.GetAreaCurrentLocalTime returns for this typeId.
                currentDateTime = Utility.GetAreaCurrentLocalTime(typeId);
                // Both bounds are cut to midnight, so any time of day in the filters is ignored.
                startDateTimeData = Convert.ToDateTime(startDateTime.IsNullOrEmpty() == false ? startDateTime : currentDateTime.AddDays(-1).ToString()).Date;
                endDateTimeData = Convert.ToDateTime(endDateTime.IsNullOrEmpty() == false ? endDateTime : currentDateTime.AddDays(-1).ToString()).Date;
                // Stretches the end to the last millisecond of its day, so an end on day D becomes
                // D 23:59:59.999. Start D with end D therefore covers one whole day.
                endDateTimeData = endDateTimeData.Date.AddDays(1).AddMilliseconds(-1);
                string cubeJsUrl = SystemSettingService.GetCubeJsUrl();
                // Asks Cube for minute-granularity rows of PSO05 and Time where TypeId equals
                // typeId and Type equals "3". The reply is read from results[0].data further down.
                var sendRawRequest = new
                {
                    queryType = "multi",
                    query = new
                    {
                        measures = new List<object>(),
                        dimensions = new List<string>() {
                            "area_usage_sessions.Type",
                            "area_usage_sessions.TypeId",
                            "area_usage_sessions.OutputTopicName",
                            "area_usage_sessions.PSO05",
                            "area_usage_sessions.Time"
                        },
                        filters = new List<object>() {
                            new {
                                member = "area_usage_sessions.TypeId",
                                @operator = "equals",
                                values = new List<string>{ typeId.ToString() }
                            },
                            new {
                                member = "area_usage_sessions.Type",
                                @operator = "equals",
                                values = new List<string>{ "3"}
                            }
                        },
                        timeDimensions = new List<object>() {
                            new {
                                // The range end loses one more millisecond, so day D ends at
                                // 23:59:59.998. Both bounds are written as wall-clock values with
                                // a literal T and Z and no time-zone conversion.
                                dimension = "area_usage_sessions.Time",
                                dateRange = new List < string >() {
                                    startDateTimeData.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"),
                                    endDateTimeData.AddMilliseconds(-1).ToString("yyyy-MM-ddTHH:mm:ss.fffZ")
                                },
                                granularity = "minute"
                            }
                        }
                    }
                };
                RestClient client = new RestClient(cubeJsUrl);
                // A timeout of -1 lifts the client's time limit, so each call waits as long as the
                // server takes.
                client.Timeout = -1;
                var request = new RestRequest(Method.POST);
                request.AddHeader("Contant-Type", "application/json");
                string token = Utility.CubeJSByPassToken;
                request.AddHeader("Authorization", "Bearer " + token);
                request.AddJsonBody(sendRawRequest);
                IRestResponse devicesResponse = client.Execute(request);
                // While the server answers 200 with a Continue wait error body, the same request
                // is sent again once per second. The loop blocks this thread and ends only when
                // the status or body changes.
                while (devicesResponse.StatusCode == System.Net.HttpStatusCode.OK && devicesResponse.Content.Contains(@"{""error"":""Continue wait"""))
                {
                    Thread.Sleep(1000);
                    devicesResponse = client.Execute(request);
                }
                if (devicesResponse.StatusCode != HttpStatusCode.OK)
                {
                    // The error text is empty for an empty body, otherwise it is the body's error
                    // field, or the whole body when that field is empty. A non-JSON body makes the
                    // parse itself throw, which the outer catch also reports as 500.
                    JToken cubeError = devicesResponse.Content.IsNullOrEmpty() ? "" :
                          JsonConvert.DeserializeObject<JToken>(devicesResponse.Content)["error"].IsNullOrEmpty() ? devicesResponse.Content :
                          JsonConvert.DeserializeObject<JToken>(devicesResponse.Content)["error"];
                    // Thrown only to reach the catch below, which turns it into Status 500 with
                    // this text in Error.
                    throw new Exception("CubeJs StatusCode: " + devicesResponse.StatusCode + ", ResponseUri: " + devicesResponse.ResponseUri + ", Error Message: " + devicesResponse.ErrorMessage + ", Error Content: " + cubeError);
                }
                List<OccupancySession> occupancySessions = new List<OccupancySession>();
                // Every row of results[0].data becomes one OccupancySession. A missing or JSON
                // null field falls back to 0 or DateTime.MinValue, so bad rows are kept rather
                // than skipped.
                JToken sdp1 = JsonConvert.DeserializeObject<JToken>(devicesResponse.Content)["results"][0]["data"];
                DateTime defautlDateTime = default;
                for (int j = 0; j < sdp1.Count(); j++)
                {
                    occupancySessions.Add(new OccupancySession()
                    {
                        AreaId = sdp1[j]["area_usage_sessions.TypeId"].IsNullOrEmpty() == true ? 0 : sdp1[j]["area_usage_sessions.TypeId"].Type == JTokenType.Null ? Convert.ToInt64(0) : sdp1[j]["area_usage_sessions.TypeId"].ToObject<long>(),
                        PSO05 = sdp1[j]["area_usage_sessions.PSO05"].IsNullOrEmpty() == true ? 0 : sdp1[j]["area_usage_sessions.PSO05"].Type == JTokenType.Null ? Convert.ToDouble(0) : sdp1[j]["area_usage_sessions.PSO05"].ToObject<double>(),
                        Time = sdp1[j]["area_usage_sessions.Time"].IsNullOrEmpty() == true ? defautlDateTime : sdp1[j]["area_usage_sessions.Time"].Type == JTokenType.Null ? defautlDateTime : DateTime.Parse(sdp1[j]["area_usage_sessions.Time"].ToString(Formatting.None).Replace("\"", "")),
                    });
                }
                response.Status = 200;
                response.Message = "OK";
                // Only the minute-level time string and pso05 are returned; AreaId is read but
                // left out. Select is lazy, so the projection runs when Data is enumerated.
                response.Data = occupancySessions.Select(item => new
                {
                    time = item.Time.ToString("yyyy-MM-dd HH:mm"),
                    pso05 = item.PSO05
                });
            }
            catch (Exception exception)
            {
                // Parse errors in the filters, an unreadable date, or a non-OK Cube reply all end
                // here, with Data left as the new ApiResponse holds it.
                response.Status = 500;
                response.Error = exception.Message;
                response.Message = Utility.ProcessExceptionDetails(exception);
            }
            return response;
        }

        /// <summary>
        /// This method saves the occupancy session data in database.
        /// </summary>
        /// <param name="requestBody"></param>
        /// <param name="encryptedAToken"></param>
        /// <returns></returns>
        public ApiResponse SaveOccupancySessionData([FromBody] JToken requestBody, string encryptedAToken)
        {
            ApiResponse response = new ApiResponse();
            try
            {
                // An empty body returns the new ApiResponse unchanged. A body without a sessions
                // key hands null to Count() below, which throws into the outer catch.
                if (requestBody.Count() > 0)
                {
                    JToken sessions = requestBody["sessions"];
                    List<AreaUsageSessions> areaUsageSessionsData = new List<AreaUsageSessions>();
                    // Success is set before any work, so an empty sessions array returns 200 with
                    // nothing written. A failure in the transaction overwrites this status.
                    response.Status = 200;
                    response.Message = "OK";
                    response.Data = null;
                    if (sessions.Count() > 0)
                    {
                        for (int j = 0; j < sessions.Count(); j++)
                        {
                            // Every session takes the top-level areaid. The conditionals here
                            // produce plain DateTime values, so a missing or null start or end is
                            // stored as DateTime.MinValue, never null, and a missing duration is
                            // stored as 0.
                            areaUsageSessionsData.Add(new AreaUsageSessions()
                            {
                                AreaId = requestBody["areaid"].IsNullOrEmpty() == true ? 0 : requestBody["areaid"].Type == JTokenType.Null ? Convert.ToInt64(0) : requestBody["areaid"].ToObject<long>(),
                                SessionStartDateTime = sessions[j]["start"].IsNullOrEmpty() == true ? default : sessions[j]["start"].Type == JTokenType.Null ? default : DateTime.Parse(sessions[j]["start"].ToString(Formatting.None).Replace("\"", "")),
                                SessionEndDateTime = sessions[j]["end"].IsNullOrEmpty() == true ? default : sessions[j]["end"].Type == JTokenType.Null ? default : DateTime.Parse(sessions[j]["end"].ToString(Formatting.None).Replace("\"", "")),
                                SessionDuration = sessions[j]["duration"].IsNullOrEmpty() == true ? 0 : sessions[j]["duration"].Type == JTokenType.Null ? Convert.ToInt32(0) : sessions[j]["duration"].ToObject<int>()
                            });
                        }
                        // The read, update and insert run in one ReadCommitted transaction, and
                        // nothing commits unless Complete is reached.
                        using (TransactionScope transactionScope = new TransactionScope(TransactionScopeOption.Required, new TransactionOptions { IsolationLevel = IsolationLevel.ReadCommitted }))
                        {
                            try
                            {
                                // Pulls every stored session into memory through AsEnumerable and
                                // keeps those with the same AreaId and start time as some incoming
                                // session; these rows get updated.
                                List<AreaUsageSessions> matchData = (from w in retailCamControlPanelContext.AreaUsageSessions.AsEnumerable()
                                                                     where areaUsageSessionsData.Any(y => y.AreaId == w.AreaId && y.SessionStartDateTime == w.SessionStartDateTime)
                                                                     select w).ToList();
                                matchData.ForEach(f =>
                                {
                                    // When the request holds the same key twice, the first
                                    // occurrence supplies the end time and duration.
                                    f.SessionEndDateTime = areaUsageSessionsData.Where(w => w.AreaId == f.AreaId && w.SessionStartDateTime == f.SessionStartDateTime).First().SessionEndDateTime;
                                    f.SessionDuration = areaUsageSessionsData.Where(w => w.AreaId == f.AreaId && w.SessionStartDateTime == f.SessionStartDateTime).First().SessionDuration;
                                });
                                // Incoming sessions with no stored row of the same key are
                                // inserted. This Any is run against the database for each incoming
                                // session, before the save, so newly added rows are not yet seen.
                                // Two incoming sessions sharing a new key are therefore both
                                // inserted.
                                List<AreaUsageSessions> unMatchData = (from w in areaUsageSessionsData
                                                                       where retailCamControlPanelContext.AreaUsageSessions.Any(y => y.AreaId == w.AreaId && y.SessionStartDateTime == w.SessionStartDateTime) == false
                                                                       select w).ToList();
                                // Matched rows are marked modified and new ones added, then both
                                // are saved through BulkSaveChanges before Complete commits the
                                // transaction.
                                retailCamControlPanelContext.AreaUsageSessions.UpdateRange(matchData);
                                retailCamControlPanelContext.AreaUsageSessions.AddRange(unMatchData);
                                retailCamControlPanelContext.BulkSaveChanges();
                                transactionScope.Complete();
                            }
                            catch (Exception e)
                            {
                                // Disposing without Complete rolls the transaction back; the using
                                // block disposes it again on exit. Only Status and Message are
                                // replaced here, and Error stays unset.
                                transactionScope.Dispose();
                                response.Status = 500;
                                response.Message = e.GetExceptionDetails();
                            }
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                response.Status = 500;
                response.Error = exception.Message;
                response.Message = Utility.ProcessExceptionDetails(exception);
            }
            return response;
        }

        /// <summary>
        /// This method load the occupancy session data from database.
        /// </summary>
        /// <param name="requestBody"></param>
        /// <param name="encryptedAToken"></param>
        /// <returns></returns>
        public ApiResponse LoadOccupancySessionData([FromBody] JToken requestBody, string encryptedAToken)
        {
            ApiResponse response = new ApiResponse();
            try
            {
                long typeId = 0;
                string startDateTime = "", endDateTime = "";
                // Parses the filters the same way as LoadRawOccupancySessionData, but missing
                // dates fall back to the day before the server's DateTime.Today. With no dates
                // sent, this window and the nested call's window can cover different days.
                JToken pm = requestBody["query"]["filters"];
                for (int j = 0; j < pm.Count(); j++)
                {
                    switch (pm[j]["member"].ToString().Trim().ToLower())
                    {
                        case "typeid":
                            typeId = pm[j]["values"][0].ToObject<long>();
                            break;
                        case "startdatetime":
                            startDateTime = pm[j]["values"][0].ToString(Formatting.None).Replace("\"", "").Replace("T", " ").Replace("Z", "");
                            break;
                        case "enddatetime":
                            endDateTime = pm[j]["values"][0].ToString(Formatting.None).Replace("\"", "").Replace("T", " ").Replace("Z", "");
                            break;
                    }
                }
                DateTime startDateTimeData = Convert.ToDateTime(startDateTime.IsNullOrEmpty() == false ? startDateTime : DateTime.Today.AddDays(-1).ToString()).Date;
                DateTime endDateTimeData = Convert.ToDateTime(endDateTime.IsNullOrEmpty() == false ? endDateTime : DateTime.Today.AddDays(-1).ToString()).Date;
                // Start D and end D+1 give a window from D 00:00 up to D+1 23:59:59.999. The
                // queries below keep rows whose start is at or after the first bound and before
                // the second.
                endDateTimeData = endDateTimeData.Date.AddDays(1).AddMilliseconds(-1);
                // The nested call parses the same body and queries Cube. Its Status is not
                // checked, so if it fails this response is still 200 and occupancyData carries
                // whatever Data that response holds.
                ApiResponse apiResponse = LoadRawOccupancySessionData(requestBody, encryptedAToken);
                // Sessions and bookings are chosen by start time alone, so one that starts inside
                // the window but ends after it is still returned.
                List<AreaUsageSessions> areaUsageSessions = retailCamControlPanelContext.AreaUsageSessions.Where(w => w.AreaId == typeId && w.SessionStartDateTime >= startDateTimeData && w.SessionStartDateTime < endDateTimeData).ToList();
                List<BookingSchedules> bookingSchedules = retailCamControlPanelContext.BookingSchedules.Where(w => w.AreaId == typeId && w.BookingStartDateTime >= startDateTimeData && w.BookingStartDateTime < endDateTimeData).ToList();
                response.Status = 200;
                response.Message = "OK";
                // Null session times become empty strings, and other times are cut to minutes. The
                // session and booking lists are lazy projections evaluated when Data is
                // serialized.
                response.Data = new
                {
                    sessions = areaUsageSessions.Select(item => new
                    {
                        session_id = item.SessionId,
                        start = item.SessionStartDateTime.HasValue == true ? item.SessionStartDateTime.Value.ToString("yyyy-MM-dd HH:mm") : string.Empty,
                        end = item.SessionEndDateTime.HasValue == true ? item.SessionEndDateTime.Value.ToString("yyyy-MM-dd HH:mm") : string.Empty,
                        duration = item.SessionDuration
                    }),
                    bookings = bookingSchedules.Select(item => new
                    {
                        booking_id = item.BookingId,
                        booking_datetime = item.BookingStartDateTime.ToString("yyyy-MM-dd HH:mm"),
                        booking_duration = item.BookingDuration
                    }),
                    occupancyData = apiResponse.Data
                };
            }
            catch (Exception exception)
            {
                response.Status = 500;
                response.Error = exception.Message;
                response.Message = Utility.ProcessExceptionDetails(exception);
            }
            return response;
        }

        /// <summary>
        /// This method saves the occupancy session data in database.
        /// </summary>
        /// <param name="requestBody"></param>
        /// <param name="encryptedAToken"></param>
        /// <returns></returns>
        public ApiResponse SaveOccupancySessionSummaryData([FromBody] JToken requestBody, string encryptedAToken)
        {
            ApiResponse response = new ApiResponse();
            try
            {
                // An empty body or an empty meetings array leaves the response as a new
                // ApiResponse holds it, because 200 is set only after the commit. A missing
                // meetings key throws into the outer catch.
                if (requestBody.Count() > 0)
                {
                    JToken meetings = requestBody["meetings"];
                    List<AreaUsageSessionsSummaries> areaUsageSessionsSummaries = new List<AreaUsageSessionsSummaries>();
                    if (meetings.Count() > 0)
                    {
                        for (int j = 0; j < meetings.Count(); j++)
                        {
                            // Every meeting takes the top-level areaid. Here a missing or null
                            // session_id, booking_id, start or end stays null, unlike the session
                            // save, while status falls back to an empty string and duration and
                            // average occupancy fall back to 0.
                            areaUsageSessionsSummaries.Add(new AreaUsageSessionsSummaries()
                            {
                                AreaId = requestBody["areaid"].IsNullOrEmpty() == true ? 0 : requestBody["areaid"].Type == JTokenType.Null ? Convert.ToInt64(0) : requestBody["areaid"].ToObject<long>(),
                                SessionId = meetings[j]["session_id"].IsNullOrEmpty() == true ? default(long?) : meetings[j]["session_id"].Type == JTokenType.Null ? default(long?) : meetings[j]["session_id"].ToObject<long?>(),
                                BookingId = meetings[j]["booking_id"].IsNullOrEmpty() == true ? default(long?) : meetings[j]["booking_id"].Type == JTokenType.Null ? default(long?) : meetings[j]["booking_id"].ToObject<long?>(),
                                MeetingStartDateTime = meetings[j]["start"].IsNullOrEmpty() == true ? default(DateTime?) : meetings[j]["start"].Type == JTokenType.Null ? default(DateTime?) : DateTime.Parse(meetings[j]["start"].ToString(Formatting.None).Replace("\"", "")),
                                MeetingEndDateTime = meetings[j]["end"].IsNullOrEmpty() == true ? default(DateTime?) : meetings[j]["end"].Type == JTokenType.Null ? default(DateTime?) : DateTime.Parse(meetings[j]["end"].ToString(Formatting.None).Replace("\"", "")),
                                MeetingDuration = meetings[j]["duration"].IsNullOrEmpty() == true ? 0 : meetings[j]["duration"].Type == JTokenType.Null ? Convert.ToInt32(0) : meetings[j]["duration"].ToObject<int>(),
                                MeetingStatus = meetings[j]["status"].IsNullOrEmpty() == true ? "" : meetings[j]["status"].Type == JTokenType.Null ? "" : meetings[j]["status"].ToString(),
                                MeetingAvgOccupancy = meetings[j]["average_occupancy"].IsNullOrEmpty() == true ? 0 : meetings[j]["average_occupancy"].Type == JTokenType.Null ? Convert.ToDouble(0) : meetings[j]["average_occupancy"].ToObject<double>()
                            });
                        }
                        using (TransactionScope transactionScope = new TransactionScope(TransactionScopeOption.Required, new TransactionOptions { IsolationLevel = IsolationLevel.ReadCommitted }))
                        {
                            try
                            {
                                // A stored row matches when AreaId and MeetingStartDateTime agree
                                // and, if the incoming meeting has a SessionId, SessionId agrees
                                // too; otherwise BookingId is compared, and null equals null. For
                                // example, a meeting with no ids and start S matches any stored
                                // row for that area and S whose BookingId is null, whatever its
                                // SessionId.
                                List<AreaUsageSessionsSummaries> matchData = (from w in retailCamControlPanelContext.AreaUsageSessionsSummaries.AsEnumerable()
                                                                              where areaUsageSessionsSummaries.Any(y => y.AreaId == w.AreaId && (y.SessionId.IsNullOrEmpty() == false ? y.SessionId == w.SessionId : y.BookingId == w.BookingId) && y.MeetingStartDateTime == w.MeetingStartDateTime)
                                                                              select w).ToList();
                                matchData.ForEach(f =>
                                {
                                    // End time, duration, status and average occupancy come from
                                    // the first incoming meeting with the same key, so later
                                    // duplicates are ignored for updates.
                                    f.MeetingEndDateTime = areaUsageSessionsSummaries.Where(w => w.AreaId == f.AreaId && (w.SessionId.IsNullOrEmpty() == false ? w.SessionId == f.SessionId : w.BookingId == f.BookingId) && w.MeetingStartDateTime == f.MeetingStartDateTime).First().MeetingEndDateTime;
                                    f.MeetingDuration = areaUsageSessionsSummaries.Where(w => w.AreaId == f.AreaId && (w.SessionId.IsNullOrEmpty() == false ? w.SessionId == f.SessionId : w.BookingId == f.BookingId) && w.MeetingStartDateTime == f.MeetingStartDateTime).First().MeetingDuration;
                                    f.MeetingStatus = areaUsageSessionsSummaries.Where(w => w.AreaId == f.AreaId && (w.SessionId.IsNullOrEmpty() == false ? w.SessionId == f.SessionId : w.BookingId == f.BookingId) && w.MeetingStartDateTime == f.MeetingStartDateTime).First().MeetingStatus;
                                    f.MeetingAvgOccupancy = areaUsageSessionsSummaries.Where(w => w.AreaId == f.AreaId && (w.SessionId.IsNullOrEmpty() == false ? w.SessionId == f.SessionId : w.BookingId == f.BookingId) && w.MeetingStartDateTime == f.MeetingStartDateTime).First().MeetingAvgOccupancy;
                                });
                                // Meetings with no stored row of the same key are inserted. This
                                // check runs in memory through AsEnumerable, so the summaries
                                // table is read again for each incoming meeting. Two new meetings
                                // sharing a key are both added.
                                List<AreaUsageSessionsSummaries> unMatchData = (from w in areaUsageSessionsSummaries
                                                                                where retailCamControlPanelContext.AreaUsageSessionsSummaries.AsEnumerable().Any(y => y.AreaId == w.AreaId && (w.SessionId.IsNullOrEmpty() == false ? y.SessionId == w.SessionId : y.BookingId == w.BookingId) && y.MeetingStartDateTime == w.MeetingStartDateTime) == false
                                                                                select w).ToList();
                                retailCamControlPanelContext.AreaUsageSessionsSummaries.UpdateRange(matchData);
                                retailCamControlPanelContext.AreaUsageSessionsSummaries.AddRange(unMatchData);
                                retailCamControlPanelContext.BulkSaveChanges();
                                transactionScope.Complete();
                                // Reached only after Complete, so 200 means the upsert was
                                // committed.
                                response.Status = 200;
                                response.Message = "OK";
                                response.Data = null;
                            }
                            catch (Exception e)
                            {
                                // Rolls back the uncommitted transaction and reports 500 with the
                                // exception details, while Error stays unset.
                                transactionScope.Dispose();
                                response.Status = 500;
                                response.Message = e.GetExceptionDetails();
                            }
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                // Catches failures outside the transaction, such as a missing meetings key or an
                // unparsable date, before anything is written.
                response.Status = 500;
                response.Error = exception.Message;
                response.Message = Utility.ProcessExceptionDetails(exception);
            }
            return response;
        }

    }
}
