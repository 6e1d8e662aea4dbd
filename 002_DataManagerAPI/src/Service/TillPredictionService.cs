/*
 * Reads per-minute till prediction figures for a company, branch or area from a Cube.js endpoint,
 * and stores two kinds of incoming forecasts in the control panel database: per-metric prediction
 * values and queue predictions. Each public method takes a JToken request body and returns an
 * ApiResponse, turning exceptions into a 500 status instead of throwing. The read path turns
 * request filters into a Cube.js "multi" query, resends it while the server says to wait, and then
 * sums the values per minute. Both save methods first delete older rows for the same scope in one
 * transaction and then bulk-insert the new rows in a second, using the one context the constructor
 * creates.
 */
using AutoMapper;
using DataManagerAPI.Databases.RetailCamControlPanel;
using DataManagerAPI.Helpers;
using DataManagerAPI.ViewModels;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Transactions;
using ApiResponse = VelbeMex.ViewModel.ApiResponse;

namespace DataManagerAPI.Service
{
    public class TillPredictionService
    {
        /// <summary>
        /// Every query, bulk delete and bulk insert in the three methods goes through this one
        /// context, so they share its change tracking for the life of the service instance.
        /// </summary>
        private readonly RetailCamControlPanelContext retailCamControlPanelContext;
        public TillPredictionService()
        {
            this.retailCamControlPanelContext = new RetailCamControlPanelContext();
        }
        /// <summary>
        /// Expects requestBody.query.filters to be an array of objects with "member" and "values";
        /// only the first value of each filter is read, and unknown members are ignored. The
        /// response holds the window as "yyyy-MM-dd HH:mm" strings, the resolved ids, and one
        /// summed value per minute.
        /// </summary>
        public ApiResponse LoadRawVisitorCountData([FromBody]JToken requestBody, string encryptedAToken)
        {
            var response = new ApiResponse();

            try
            {
                #region Request Body
                // These defaults apply when a filter is absent: id 0, an empty type that later
                // falls to the area case, and empty times that fall back to the default window.
                var companyId = (long)0;
                var type = "";
                var startDateTime = "";
                var endDateTime = "";

                var reqfilters = requestBody["query"]["filters"];
                for (int i = 0; i < reqfilters.Count(); i++)
                {
                    // Members are matched after trimming and lowercasing, so "TypeId" and " typeid
                    // " both select the id case.
                    switch (reqfilters[i]["member"].ToString().Trim().ToLower())
                    {
                        case "type":
                            type = reqfilters[i]["values"][0].ToString().Replace("\"", "");
                            break;
                        case "typeid":
                            companyId = reqfilters[i]["values"][0].ToObject<long>();
                            break;
                        case "startdatetime":
                            // An ISO string such as "yyyy-MM-ddTHH:mm:ssZ" becomes "yyyy-MM-dd
                            // HH:mm:ss", so Convert.ToDateTime reads it as a plain wall-clock time
                            // with no zone shift.
                            startDateTime = reqfilters[i]["values"][0].ToString().Replace("\"", "").Replace("T", " ").Replace("Z", "");
                            break;
                        case "enddatetime":
                            endDateTime = reqfilters[i]["values"][0].ToString().Replace("\"", "").Replace("T", " ").Replace("Z", "");
                            break;
                    }
                }
                #endregion

                // A company has no time zone of its own, so its default window is on UTC, as for a site with none.
                var currentTime = type == "company" ? DateTime.UtcNow : type == "branch" ? Utility.GetBranchCurrentLocalTime(companyId) : Utility.GetAreaCurrentLocalTime(companyId);
                // With no start filter the window opens three hours before the current time; with
                // a current time of 14:30 the start is 11:30. The fallback is formatted and parsed
                // back with the current culture.
                var currDateTime = Convert.ToDateTime((string.IsNullOrEmpty(startDateTime) ? currentTime.AddHours(-3).ToString() : startDateTime));
                // With no end filter the window closes at the current time, so the default window
                // is exactly three hours long.
                var endDateTimeFilter = Convert.ToDateTime((string.IsNullOrEmpty(endDateTime) ? currentTime.ToString() : endDateTime));

                var cubeJsUrl = SystemSettingService.GetCubeJsUrl();

                var resData = new List<OccupancyData>();
                var table = "till_prediction";
                var filter = new List<dynamic>();
                var dimensions = new List<string>();
                var measures = new List<string>();
                // Only "company" and "branch" are recognised; any other type, including an empty
                // one, filters on AreaId.
                var member = table + ".CompanyId";
                if (type == "company")
                {
                    member = table + ".CompanyId";
                }
                else if (type == "branch")
                {
                    member = table + ".BranchId";
                }
                else
                {
                    member = table + ".AreaId";
                }

                // -1 marks a level that was not resolved: a company request leaves branch and area
                // at -1, and a branch request leaves area at -1.
                long CompanyId = -1, BranchId = -1, AreaId = -1;
                if (type == "company")
                {
                    CompanyId = companyId;

                }
                else if (type == "branch")
                {
                    BranchId = companyId;
                    // If no undeleted branch has this id, FirstOrDefault returns null, reading
                    // CompanyId throws, and the outer catch turns that into a 500 response.
                    CompanyId = retailCamControlPanelContext.Ffbranches.Where(w => w.IsDeleted == false && w.Id == BranchId).FirstOrDefault().CompanyId;
                }
                else
                {
                    AreaId = companyId;                    
                    // An area is resolved upward in two steps, first area to branch and then
                    // branch to company, with each lookup skipping deleted rows.
                    BranchId = retailCamControlPanelContext.Ffareas.Where(w => w.IsDeleted == false && w.Id == AreaId).FirstOrDefault().BranchId;
                    CompanyId = retailCamControlPanelContext.Ffbranches.Where(w => w.IsDeleted == false && w.Id == BranchId).FirstOrDefault().CompanyId;
                }

                // The one filter compares the chosen id column with the requested id as a string,
                // whichever level was asked for.
                filter.Add(new
                {
                    member = member,
                    @operator = "equals",
                    values = new List<string>() { companyId.ToString() }
                });

                // Grouping by all three ids and Time gives one row per id per minute, and those
                // rows are summed per minute further down.
                dimensions = new List<string>() { table + ".CompanyId", table + ".BranchId", table + ".AreaId", table + ".Time" };
                measures = new List<string>() { table + ".PFC01" };

                var getData = new
                {
                    queryType = "multi",
                    query = new
                    {
                        measures = measures,
                        dimensions = dimensions,
                        filters = filter,
                        timeDimensions = new List<dynamic>()
                        {
                            new
                            {
                                // Subtracting one millisecond makes the end exclusive, so an end
                                // of 12:00 is sent as 11:59:59.999. T and Z are literal characters
                                // in this format, so the wall-clock value is sent unchanged with a
                                // Z suffix.
                                dimension = table + ".Time",
                                dateRange = new List<string> { currDateTime.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"), endDateTimeFilter.AddMilliseconds(-1).ToString("yyyy-MM-ddTHH:mm:ss.fffZ") },
                                granularity = "minute"
                            }
                        }
                    }
                };

                var client = new RestClient(cubeJsUrl);
                client.Timeout = -1;
                var request = new RestRequest(Method.POST);
                request.AddHeader("Contant-Type", "application/json");
                var sysPWD = Utility.CubeJSByPassToken;
                // The bearer token comes from Utility.CubeJSByPassToken and not from the caller's
                // encryptedAToken.
                request.AddHeader("Authorization", "Bearer " + sysPWD);
                request.AddJsonBody(getData);
                IRestResponse res = client.Execute(request);
                // Cube.js can answer 200 with a "Continue wait" error while a query is still
                // running. The same request is resent once a second until the answer changes or
                // the status is no longer OK, and there is no attempt limit.
                while (res.StatusCode == System.Net.HttpStatusCode.OK && res.Content.Contains("{\"error\":\"Continue wait\""))
                {
                    System.Threading.Thread.Sleep(1000);
                    res = client.Execute(request);
                }

                if (res.StatusCode != System.Net.HttpStatusCode.OK)
                {
                    // The error text is empty for an empty body, otherwise the body's "error"
                    // field, or the whole body if that field is missing or empty.
                    JToken string_txt = string.IsNullOrEmpty(res.Content) ? (JToken)"" : (JsonConvert.DeserializeObject<JToken>(res.Content)["error"].IsNullOrEmpty() ? (JToken)res.Content : JsonConvert.DeserializeObject<JToken>(res.Content)["error"]);
                    throw new Exception("CubeJs StatusCode: " + res.StatusCode + ", ResponseUri: " + res.ResponseUri?.ToString() + ", Error Message: " + res.ErrorMessage + ", Error Content: " + string_txt?.ToString());
                }

                List<TillPrediction> Data = new List<TillPrediction>();

                // A multi query returns one entry in "results" per query. Only one query is sent,
                // so only the first entry is read.
                var data = JsonConvert.DeserializeObject<JToken>(res.Content)["results"][0]["data"];
                // Rows with a missing or null Time are given this default DateTime value, so they
                // land together in the group for DateTime's minimum value.
                var datetime = new DateTime();
                for (int q = 0; q < data.Count(); q++)
                {
                    // A missing or JSON-null value counts as 0, so it adds nothing to the
                    // per-minute sum.
                    Data.Add(new TillPrediction()
                    {
                        PFC01 = (data[q][table + ".PFC01"].IsNullOrEmpty() ? 0 : (data[q][table + ".PFC01"].Type == Newtonsoft.Json.Linq.JTokenType.Null ? 0 : data[q][table + ".PFC01"].ToObject<double>())),
                        Time = (data[q][table + ".Time"].IsNullOrEmpty() ? datetime : (data[q][table + ".Time"].Type == Newtonsoft.Json.Linq.JTokenType.Null ? datetime : DateTime.Parse(data[q][table + ".Time"].ToString().Replace("\"", "")))),
                    });
                }

                response.Status = StatusCodes.Status200OK;
                response.Message = "OK";
                response.Data = new
                {
                    StartDateTime = currDateTime.ToString("yyyy-MM-dd HH:mm"),
                    EndDateTime = endDateTimeFilter.ToString("yyyy-MM-dd HH:mm"),
                    CompanyId = CompanyId,
                    BranchId = BranchId,
                    AreaId = AreaId,
                    Data = (
                        from g in Data
                        group g by new
                        {
                            // The grouping key is the minute string alone, so rows for different
                            // ids in the same minute are merged: areas with 3 and 4 at 10:05 give
                            // one entry of 7.
                            Time = g.Time.ToString("yyyy-MM-dd HH:mm"),
                        }
                        into item
                        select (new
                        {
                            Time = item.Key.Time,
                            PFC01 = (item.Sum(s=>s.PFC01))
                        })
                        )
                    .AsEnumerable()
                };
            }
            catch (Exception ex)
            {
                // Error carries the short exception message and Message carries the detail built
                // by Utility.ProcessExceptionDetails.
                response.Status = StatusCodes.Status500InternalServerError;
                response.Error = ex.Message;
                response.Message = Utility.ProcessExceptionDetails(ex);
            }

            return response;
        }

        /// <summary>
        /// Expects companyid, branchid, areaid, cameraSerial, timeGranularity and metricCode, plus
        /// a processdata array of time, value, value_low, value_high and confidence_level. The
        /// status starts as 200 OK and is replaced only when a step fails or data is missing.
        /// </summary>
        public ApiResponse SavePredictiveAnalyzationData([FromBody] JToken requestBody, string encryptedAToken)
        {
            var response = new ApiResponse();

            response.Status = StatusCodes.Status200OK;
            response.Message = "OK";
            response.Data = null;

            try
            {
                // Count on a JObject counts its properties, so an empty body "{}" gets a 204 with
                // "Missing Request Body" and touches no data.
                if (requestBody.Count() > 0)
                {
                    // The key is missing-safe here, but a missing processdata is only counted
                    // after the delete step. Enumerable.Count then throws on null, and the outer
                    // catch reports 500.
                    var resData = requestBody["processdata"];
                    var data = new List<PredictiveAnalyzationValues>();

                    #region request body
                    // A missing or JSON-null id becomes 0 and a missing string becomes "", and
                    // these values take part in the delete match below.
                    var companyId = (requestBody["companyid"]).IsNullOrEmpty() ? (long)0 : ((requestBody["companyid"]).Type == Newtonsoft.Json.Linq.JTokenType.Null ? (long)0 : (requestBody["companyid"]).ToObject<long>());
                    var branchId = (requestBody["branchid"]).IsNullOrEmpty() ? (long)0 : ((requestBody["branchid"]).Type == Newtonsoft.Json.Linq.JTokenType.Null ? (long)0 : (requestBody["branchid"]).ToObject<long>());
                    var areaId = (requestBody["areaid"]).IsNullOrEmpty() ? (long)0 : ((requestBody["areaid"]).Type == Newtonsoft.Json.Linq.JTokenType.Null ? (long)0 : (requestBody["areaid"]).ToObject<long>());
                    var cameraSerial = (requestBody["cameraSerial"]).IsNullOrEmpty() ? "" : ((requestBody["cameraSerial"]).Type == Newtonsoft.Json.Linq.JTokenType.Null ? "" : (requestBody["cameraSerial"]).ToString());
                    // One timestamp serves as both the delete cutoff base and the CreatedDateTime
                    // of every inserted row, so one call's rows share a creation time.
                    var createdDateTime = DateTime.Now;
                    var timeGranularity = (requestBody["timeGranularity"]).IsNullOrEmpty() ? "" : ((requestBody["timeGranularity"]).Type == Newtonsoft.Json.Linq.JTokenType.Null ? "" : (requestBody["timeGranularity"]).ToString());
                    var metricCode = (requestBody["metricCode"]).IsNullOrEmpty() ? "" : ((requestBody["metricCode"]).Type == Newtonsoft.Json.Linq.JTokenType.Null ? "" : (requestBody["metricCode"]).ToString());

                    #endregion

                    using (var ts = new TransactionScope(TransactionScopeOption.Required, new System.Transactions.TransactionOptions
                    {
                        IsolationLevel = System.Transactions.IsolationLevel.ReadCommitted
                    }))
                    {
                        try
                        {
                            // AsEnumerable loads the whole table and filters in memory. A row is
                            // deleted only if all six scope values match and it was created on or
                            // before the cutoff: "day" keeps two years and six months, "hour" 30
                            // days, "fifteen-minute" 7 days, and any other granularity 3 days.
                            var toRemove = retailCamControlPanelContext.PredictiveAnalyzationValues.AsEnumerable().Where(w => w.CompanyId == companyId && w.BranchId == branchId && w.AreaId == areaId && w.CameraSerial == cameraSerial && w.TimeGranularity == timeGranularity && w.MetricCode == metricCode && w.CreatedDateTime <= (timeGranularity == "day" ? (createdDateTime.AddYears(-2).AddMonths(-6)) : (timeGranularity == "hour" ? createdDateTime.AddDays(-30) : (timeGranularity == "fifteen-minute" ? createdDateTime.AddDays(-7) : createdDateTime.AddDays(-3))))).ToList();
                            retailCamControlPanelContext.PredictiveAnalyzationValues.BulkDelete(toRemove);
                            retailCamControlPanelContext.BulkSaveChanges();

                            // Complete marks the scope to commit when the using block disposes it;
                            // without this call the delete is rolled back.
                            ts.Complete(); //Commit transaction
                        }
                        catch (Exception ex)
                        {
                            // The method does not return here: the insert below still runs, and an
                            // empty processdata changes this 500 to a 204, while a failed insert
                            // replaces its message.
                            ts.Dispose(); //RollBack transaction
                            response.Status = StatusCodes.Status500InternalServerError;
                            response.Message = ex.GetExceptionDetails();
                        }
                    }

                    // The delete has already run by this point, so a call with an empty
                    // processdata still removes old rows before it returns 204 with "Missing
                    // Process Data".
                    if (resData.Count() > 0)
                    {
                        for (int i = 0; i < resData.Count(); i++)
                        {
                            // Each element becomes one row with the shared scope values. A missing
                            // time gets the default DateTime, and missing numbers become 0.
                            data.Add(new PredictiveAnalyzationValues()
                            {
                                CompanyId = companyId,
                                BranchId = branchId,
                                AreaId = areaId,
                                CameraSerial = cameraSerial,
                                CreatedDateTime = createdDateTime,
                                TimeGranularity = timeGranularity,
                                MetricCode = metricCode,
                                PredictionDateTime = (resData[i]["time"].IsNullOrEmpty()) ? new DateTime() : ((resData[i]["time"].Type == Newtonsoft.Json.Linq.JTokenType.Null) ? new DateTime() : DateTime.Parse(resData[i]["time"].ToString().Replace("\"", ""))),
                                Prediction = ((resData[i]["value"]).IsNullOrEmpty() ? 0 : ((resData[i]["value"]).Type == Newtonsoft.Json.Linq.JTokenType.Null ? 0 : (resData[i]["value"]).ToObject<double>())),
                                PredictionLower = ((resData[i]["value_low"]).IsNullOrEmpty() ? 0 : ((resData[i]["value_low"]).Type == Newtonsoft.Json.Linq.JTokenType.Null ? 0 : (resData[i]["value_low"]).ToObject<double>())),
                                PredictionUpper = ((resData[i]["value_high"]).IsNullOrEmpty() ? 0 : ((resData[i]["value_high"]).Type == Newtonsoft.Json.Linq.JTokenType.Null ? 0 : (resData[i]["value_high"]).ToObject<double>())),
                                ConfidenceLevel = ((resData[i]["confidence_level"]).IsNullOrEmpty() ? 0 : ((resData[i]["confidence_level"]).Type == Newtonsoft.Json.Linq.JTokenType.Null ? 0 : (resData[i]["confidence_level"]).ToObject<int>())),
                            });
                        }

                        // This is a separate transaction from the delete, so a failed insert
                        // leaves the committed delete in place.
                        using (var ts = new TransactionScope(TransactionScopeOption.Required, new System.Transactions.TransactionOptions
                        {
                            IsolationLevel = System.Transactions.IsolationLevel.ReadCommitted
                        }))
                        {
                            try
                            {
                                var data1 = data.ToList();

                                retailCamControlPanelContext.PredictiveAnalyzationValues.BulkInsert(data1);
                                retailCamControlPanelContext.BulkSaveChanges();

                                ts.Complete(); //Commit transaction
                            }
                            catch (Exception ex)
                            {
                                ts.Dispose(); //RollBack transaction
                                response.Status = StatusCodes.Status500InternalServerError;
                                response.Message = ex.GetExceptionDetails();
                            }
                        }
                    }
                    else
                    {
                        // This 204 replaces any 500 set by a failed delete step.
                        response.Status = StatusCodes.Status204NoContent;
                        response.Message = "Missing Process Data";
                        response.Data = null;
                    }
                }
                else
                {
                    // Reached when the body has no properties at all.
                    response.Status = StatusCodes.Status204NoContent;
                    response.Message = "Missing Request Body";
                    response.Data = null;
                }
            }
            catch (Exception ex)
            {
                // Catches failures outside the inner transactions, such as a null processdata or a
                // field that cannot be converted.
                response.Status = StatusCodes.Status500InternalServerError;
                response.Error = ex.Message;
                response.Message = Utility.ProcessExceptionDetails(ex);
            }

            return response;
        }

        /// <summary>
        /// Follows the same delete-then-insert pattern as SavePredictiveAnalyzationData, but the
        /// scope is only company, branch and area, the rows come from "queuedata", and the age
        /// cutoff is a fixed 30 days.
        /// </summary>
        public ApiResponse SaveQueuePredictionData([FromBody] JToken requestBody, string encryptedAToken)
        {
            var response = new ApiResponse();

            response.Status = StatusCodes.Status200OK;
            response.Message = "OK";
            response.Data = null;

            try
            {
                if (requestBody.Count() > 0)
                {
                    var resData = requestBody["queuedata"];
                    var data = new List<QueuePredictions>();

                    #region request body
                    var companyId = (requestBody["companyid"]).IsNullOrEmpty() ? (long)0 : ((requestBody["companyid"]).Type == Newtonsoft.Json.Linq.JTokenType.Null ? (long)0 : (requestBody["companyid"]).ToObject<long>());
                    var branchId = (requestBody["branchid"]).IsNullOrEmpty() ? (long)0 : ((requestBody["branchid"]).Type == Newtonsoft.Json.Linq.JTokenType.Null ? (long)0 : (requestBody["branchid"]).ToObject<long>());
                    var areaId = (requestBody["areaid"]).IsNullOrEmpty() ? (long)0 : ((requestBody["areaid"]).Type == Newtonsoft.Json.Linq.JTokenType.Null ? (long)0 : (requestBody["areaid"]).ToObject<long>());
                    // This one timestamp is both the delete cutoff base and the CreatedDateTime of
                    // every inserted row.
                    var createdDateTime = DateTime.Now;

                    #endregion

                    using (var ts = new TransactionScope(TransactionScopeOption.Required, new System.Transactions.TransactionOptions
                    {
                        IsolationLevel = System.Transactions.IsolationLevel.ReadCommitted
                    }))
                    {
                        try
                        {
                            // The whole table is loaded and filtered in memory. Rows for this
                            // company, branch and area created 30 or more days before now are
                            // removed, whatever their prediction time.
                            var toRemove = retailCamControlPanelContext.QueuePredictions.AsEnumerable().Where(w => w.CompanyId == companyId && w.BranchId == branchId && w.AreaId == areaId && w.CreatedDateTime <= createdDateTime.AddDays(-30)).ToList();
                            retailCamControlPanelContext.QueuePredictions.BulkDelete(toRemove);
                            retailCamControlPanelContext.BulkSaveChanges();

                            ts.Complete(); //Commit transaction
                        }
                        catch (Exception ex)
                        {
                            // Execution continues to the insert step. A later 204 for empty queue
                            // data, or an insert failure, replaces this status and message.
                            ts.Dispose(); //RollBack transaction
                            response.Status = StatusCodes.Status500InternalServerError;
                            response.Message = ex.GetExceptionDetails();
                        }
                    }

                    // An empty queuedata array still lets the delete above take effect before the
                    // 204 is returned.
                    if (resData.Count() > 0)
                    {
                        for (int i = 0; i < resData.Count(); i++)
                        {
                            // The incoming number_of_servers is stored as NumberOfCashiers, and
                            // predict_method is kept as text. Every other missing or null field
                            // becomes 0, or the default DateTime for time.
                            data.Add(new QueuePredictions()
                            {
                                CompanyId = companyId,
                                BranchId = branchId,
                                AreaId = areaId,
                                CreatedDateTime = createdDateTime,
                                PredictionDateTime = (resData[i]["time"].IsNullOrEmpty()) ? new DateTime() : ((resData[i]["time"].Type == Newtonsoft.Json.Linq.JTokenType.Null) ? new DateTime() : DateTime.Parse(resData[i]["time"].ToString().Replace("\"", ""))),
                                ArrivalRate = ((resData[i]["arrival_rate"].IsNullOrEmpty()) ? 0 : ((resData[i]["arrival_rate"]).Type == Newtonsoft.Json.Linq.JTokenType.Null ? 0 : (resData[i]["arrival_rate"]).ToObject<double>())),
                                ServiceRate = ((resData[i]["service_rate"].IsNullOrEmpty() ? 0 : ((resData[i]["service_rate"]).Type == Newtonsoft.Json.Linq.JTokenType.Null ? 0 : (resData[i]["service_rate"]).ToObject<double>()))),
                                NumberOfCashiers = ((resData[i]["number_of_servers"].IsNullOrEmpty() ? 0 : ((resData[i]["number_of_servers"]).Type == Newtonsoft.Json.Linq.JTokenType.Null ? 0 : (resData[i]["number_of_servers"]).ToObject<int>()))),
                                SalesConversion = ((resData[i]["sales_conversion"].IsNullOrEmpty()) ? 0 : ((resData[i]["sales_conversion"]).Type == Newtonsoft.Json.Linq.JTokenType.Null ? 0 : (resData[i]["sales_conversion"]).ToObject<double>())),
                                ShoppingDuration = ((resData[i]["shopping_duration"].IsNullOrEmpty() ? 0 : ((resData[i]["shopping_duration"]).Type == Newtonsoft.Json.Linq.JTokenType.Null ? 0 : (resData[i]["shopping_duration"]).ToObject<double>()))),
                                PredictionMethod = ((resData[i]["predict_method"].IsNullOrEmpty() ? "" : ((resData[i]["predict_method"]).Type == Newtonsoft.Json.Linq.JTokenType.Null ? "" : (resData[i]["predict_method"]).ToString()))),
                                PredictionQueueTime = ((resData[i]["predict_queue_time"].IsNullOrEmpty() ? 0 : ((resData[i]["predict_queue_time"]).Type == Newtonsoft.Json.Linq.JTokenType.Null ? 0 : (resData[i]["predict_queue_time"]).ToObject<double>()))),
                                PredictionQueueLength = ((resData[i]["predict_queue_length"].IsNullOrEmpty() ? 0 : ((resData[i]["predict_queue_length"]).Type == Newtonsoft.Json.Linq.JTokenType.Null ? 0 : (resData[i]["predict_queue_length"]).ToObject<double>()))),
                                PredictionQueueAndServeTime = ((resData[i]["predict_queue_and_serve_time"].IsNullOrEmpty() ? 0 : ((resData[i]["predict_queue_and_serve_time"]).Type == Newtonsoft.Json.Linq.JTokenType.Null ? 0 : (resData[i]["predict_queue_and_serve_time"]).ToObject<double>()))),
                            });
                        }

                        // This runs in its own transaction, so the committed delete stays even if
                        // this insert rolls back.
                        using (var ts = new TransactionScope(TransactionScopeOption.Required, new System.Transactions.TransactionOptions
                        {
                            IsolationLevel = System.Transactions.IsolationLevel.ReadCommitted
                        }))
                        {
                            try
                            {
                                var data1 = data.ToList();

                                retailCamControlPanelContext.QueuePredictions.BulkInsert(data1);
                                retailCamControlPanelContext.BulkSaveChanges();

                                ts.Complete(); //Commit transaction
                            }
                            catch (Exception ex)
                            {
                                ts.Dispose(); //RollBack transaction
                                response.Status = StatusCodes.Status500InternalServerError;
                                response.Message = ex.GetExceptionDetails();
                            }
                        }
                    }
                    else
                    {
                        // This 204 replaces any 500 set by a failed delete step above.
                        response.Status = StatusCodes.Status204NoContent;
                        response.Message = "Missing Queue Data";
                        response.Data = null;
                    }
                }
                else
                {
                    response.Status = StatusCodes.Status204NoContent;
                    response.Message = "Missing Request Body";
                    response.Data = null;
                }
            }
            catch (Exception ex)
            {
                // Covers failures outside the transaction blocks, such as a missing queuedata key
                // or a value that cannot be converted to its column type.
                response.Status = StatusCodes.Status500InternalServerError;
                response.Error = ex.Message;
                response.Message = Utility.ProcessExceptionDetails(ex);
            }

            return response;
        }
    }
}
