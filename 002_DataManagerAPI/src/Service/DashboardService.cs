/*
 * Builds a dashboard chart that compares one time range with a second range. It reads filter
 * entries from a JSON query into a payload and sets the start and end of both ranges. From the
 * requested metric codes it picks an occupancy or a footfall table and adds entity and
 * operating-status filter rules. It builds relative x-axis labels for the chosen interval and
 * loads rows for both ranges with GetChartDataList. It then groups each range with GroupChartData
 * and pairs the two values under each label. Any exception is caught and returned as a 500
 * response.
 */
using System;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Collections.Generic;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using DataManagerAPI.ViewModels;
using DataManagerAPI.Databases.RetailCamControlPanel;
using DataManagerAPI.Helpers;
using ApiResponse = VelbeMex.ViewModel.ApiResponse;


namespace DataManagerAPI.Service
{
    public partial class DashboardService
    {
        /// <summary>
        /// Built once per service instance from the database context given to the constructor.
        /// </summary>
        private readonly QueryDataService queryDataService;

        public DashboardService(RetailCamControlPanelContext ixroLinControlPanelContext)
        {
            this.queryDataService = new QueryDataService(ixroLinControlPanelContext);
        }

        /// <summary>
        /// Returns Status 200 with Data shaped as { data = [...] }, one entry per x-axis label
        /// holding the main-range value and the comparison-range value. It returns Status 500 if
        /// any step throws.
        /// </summary>
        public static ApiResponse LoadTimeSeriesComparisonData(
            [FromBody] JToken requestBody,
            string encryptedAToken)
        {
            var apiResponse = new ApiResponse();

            try
            {
                var payload = new TimeSeriesComparisonPayload();

                payload.Entities = new Entities();
                payload.AxisDimension = new List<AxisDimension>();

                #region Parse model.
                // A body without query.filters makes this lookup or the Count call throw, which
                // ends in the 500 response.
                var filters = requestBody["query"]["filters"];
                for (int i = 0; i < filters.Count(); i++)
                {
                    // Member names are trimmed and matched case-insensitively, and unknown members
                    // are skipped. A repeated member overwrites the earlier scalar value, but
                    // axisdimension entries accumulate.
                    var key = filters[i]["member"].ToString().Trim().ToLower();
                    switch (key)
                    {
                        case "timeinterval":
                            // ToString(Formatting.None) serialises the token as JSON, so a string
                            // value comes back wrapped in quotes, which are then stripped.
                            payload.TimeInterval = filters[i]["values"][0]
                                .ToString(Formatting.None)
                                .Replace("\"", "");
                            break;
                        case "entities":
                            payload.Entities.EntityGranularity = filters[i]["values"][0]["EntityGranularity"]
                                .ToString(Formatting.None)
                                .Replace("\"", "");
                            // A missing or non-boolean AllEntity value makes the cast throw, which
                            // leads to the 500 response.
                            payload.Entities.AllEntity = (bool)filters[i]["values"][0]["AllEntity"];
                            payload.Entities.EntityIds = filters[i]["values"][0]["EntityIds"].Values<string>().ToList();
                            break;
                        case "startdatetime":
                            // Turns the yyyy-MM-ddTHH:mm:ss.fffZ form into yyyy-MM-dd HH:mm:ss.fff
                            // for Convert.ToDateTime. Dropping the Z means the time is parsed with
                            // no UTC adjustment.
                            payload.StartDateTime = filters[i]["values"][0]
                                .ToString(Formatting.None)
                                .Replace("\"", "")
                                .Replace("T", " ")
                                .Replace("Z", "");
                            break;
                        case "enddatetime":
                            payload.EndDateTime = filters[i]["values"][0]
                                .ToString(Formatting.None)
                                .Replace("\"", "")
                                .Replace("T", " ")
                                .Replace("Z", "");
                            break;
                        case "comparestartdatetime":
                            payload.CompareStartDateTime = filters[i]["values"][0]
                                .ToString(Formatting.None)
                                .Replace("\"", "")
                                .Replace("T", " ")
                                .Replace("Z", "");
                            break;
                        case "compareenddatetime":
                            payload.CompareEndDateTime = filters[i]["values"][0]
                                .ToString(Formatting.None)
                                .Replace("\"", "")
                                .Replace("T", " ")
                                .Replace("Z", "");
                            break;
                        case "axisdimension":
                            // Each element of the values array becomes one AxisDimension, in array
                            // order.
                            foreach (var axisDimensionItem in filters[i]["values"])
                            {
                                var axisDimension = new AxisDimension();
                                axisDimension.AxisGranularity = axisDimensionItem["AxisGranularity"]
                                    .ToString(Formatting.None)
                                    .Replace("\"", "");
                                axisDimension.AggregationLevel = axisDimensionItem["AggregationLevel"]
                                    .ToString(Formatting.None)
                                    .Replace("\"", "");

                                payload.AxisDimension.Add(axisDimension);
                            }
                            break;
                        case "metric":
                            payload.Metric = filters[i]["values"].Values<string>().ToList();
                            break;
                        case "onlyoperating":
                            // Only the first value is read, and it must convert to a boolean or
                            // the cast throws.
                            payload.OnlyOperating = (bool)filters[i]["values"][0];
                            break;
                        case "stacked":
                            payload.Stacked = (bool)filters[i]["values"][0];
                            break;
                    }
                }
                #endregion


                #region Normalise the dates.
                // With no start, the range begins at midnight 30 days before today. The end is
                // pushed to the last millisecond of its day, so the end date is fully included.
                // For example, an end on the 10th becomes 23:59:59.999 on the 10th.
                var startDate = (DataManagerAPI.Helpers.VariableExtension.IsNullOrEmpty(payload.StartDateTime)
                    ? DateTime.Today.AddDays(-30) : Convert.ToDateTime(payload.StartDateTime)).Date;
                var endDate = (DataManagerAPI.Helpers.VariableExtension.IsNullOrEmpty(payload.EndDateTime)
                    ? DateTime.Today : Convert.ToDateTime(payload.EndDateTime)).Date.AddDays(1).AddMilliseconds(-1);

                // The comparison range uses the same defaults, so an empty comparison request
                // repeats the main range.
                var compareStartDate = (DataManagerAPI.Helpers.VariableExtension.IsNullOrEmpty(payload.CompareStartDateTime) 
                    ? DateTime.Today.AddDays(-30) : Convert.ToDateTime(payload.CompareStartDateTime)).Date;
                var compareEndDate = (DataManagerAPI.Helpers.VariableExtension.IsNullOrEmpty(payload.CompareEndDateTime)
                    ? DateTime.Today : Convert.ToDateTime(payload.CompareEndDateTime)).Date.AddDays(1).AddMilliseconds(-1);
                #endregion


                string dataSetTableName = "";
                var filterRules = new List<object>();
                var dataSetTableKey = new List<string>();
                var dataSetTableField = new List<string>();
                var timeDimensions = new List<object>();
                var pfcKey = new List<string>();
                var otherKey = new List<string>();  // The Others
                var sysKey = new List<string>();
                var sysStr = "";

                #region Determine the dataset table name and decide on the filter rules.
                // This list also contains the occupancy codes, so sysKey holds them twice. The
                // Intersect below removes those duplicates.
                pfcKey = new List<string>() {
                    "pfc01", "pfc01_1", "pfc01_11", "pfc01_12", "pfc01_21",
                    "pfc02", "pfc02_1", "pfc02_11", "pfc02_12", "pfc02_21", "sfc03_1",
                    "pfc05", "pfc05_11",
                    "pso01", "pso01_1", "pso01_11", "pso01_12", "pso01_21",
                    "pso05_1", "pso05_11", "pso05_12", "pso05_21",
                    "pso05", "sso02", "ssu02", "pso08", "ssu03", "ssu06"
                };

                otherKey = new List<string>() {
                    "pso05", "sso02", "ssu02", "pso08", "ssu03", "ssu06" // Occupancy
                };

                sysKey = new List<string>();
                sysKey.AddRange(pfcKey);
                sysKey.AddRange(otherKey);
                // Requested metrics are lower-cased, reduced to known codes and de-duplicated by
                // Intersect, keeping their request order. The comma-joined result, wrapped in new(...)
                // when it holds two or more codes, is used as the dynamic LINQ Select projection on
                // the grouped data below.
                var metricCodes = payload.Metric.Select(x=> x.ToLower()).Intersect(sysKey, StringComparer.OrdinalIgnoreCase).ToList();
                // For example, metrics PFC01 and pfc02 give "new(pfc01,pfc02)", while only pfc01
                // gives "pfc01".
                sysStr = metricCodes.Count > 1 ? $"new({string.Join(",", metricCodes)})" : string.Join(",", metricCodes);

                // A single occupancy code is enough to switch the whole request to the occupancy
                // table, even if footfall codes are also requested. The time interval does not
                // affect this choice.
                if (payload.Metric.Select(x=> x.ToLower()).Intersect(otherKey, StringComparer.OrdinalIgnoreCase).Any())
                { // Occupancy

                    dataSetTableName = "site_area_occupancy_metric_data";

                    // These table-qualified measure columns are passed to GetChartDataList
                    // together with the dimension fields.
                    dataSetTableKey = new List<string> {
                        $"{dataSetTableName}.PSO05",
                        $"{dataSetTableName}.SSO02",
                        $"{dataSetTableName}.PSO08",
                        $"{dataSetTableName}.SSU02",
                        $"{dataSetTableName}.SSU03",
                        $"{dataSetTableName}.SSU06"
                    };
                }
                else
                {
                    // Pedestrian Counting
                    if (payload.TimeInterval == "hour")
                    {
                        // Only the exact lowercase value "hour" selects the hourly table. Any
                        // other interval, including none, reads the daily table.
                        dataSetTableName = "site_area_footfall_counting_metric_hour_data";
                    }
                    else
                    {
                        dataSetTableName = "site_area_footfall_counting_metric_day_data";
                    }

                    dataSetTableKey = new List<string> {
                        $"{dataSetTableName}.PFC01",
                        $"{dataSetTableName}.PFC01_1",
                        $"{dataSetTableName}.PFC01_11",
                        $"{dataSetTableName}.PFC01_12",
                        $"{dataSetTableName}.PFC01_21",
                        $"{dataSetTableName}.PFC02",
                        $"{dataSetTableName}.PFC02_1",
                        $"{dataSetTableName}.PFC02_11",
                        $"{dataSetTableName}.PFC02_12",
                        $"{dataSetTableName}.PFC02_21",
                        $"{dataSetTableName}.PFC05",
                        $"{dataSetTableName}.PFC05_11",
                        $"{dataSetTableName}.PSO01",
                        $"{dataSetTableName}.PSO01_1",
                        $"{dataSetTableName}.PSO01_11",
                        $"{dataSetTableName}.PSO01_12",
                        $"{dataSetTableName}.PSO01_21",
                        $"{dataSetTableName}.PSO05_1",
                        $"{dataSetTableName}.PSO05_11",
                        $"{dataSetTableName}.PSO05_12",
                        $"{dataSetTableName}.PSO05_21"
                    };
                }

                // Granularity "company" filters on CompanyId and "branch" filters on BranchId. Any
                // other value, including null, falls back to AreaId. The comparison is
                // case-sensitive.
                if (!payload.Entities.AllEntity)
                {
                    filterRules.Add(
                        new
                        {
                            member = payload.Entities.EntityGranularity == "company"
                                ? $"{dataSetTableName}.CompanyId"
                                    : payload.Entities.EntityGranularity == "branch"
                                        ? $"{dataSetTableName}.BranchId"
                                        : $"{dataSetTableName}.AreaId",
                            @operator = "equals",
                            values = payload.Entities.EntityIds
                        }
                    );
                }
                if (payload.OnlyOperating)
                {
                    // Keeps only rows whose IsOperating column equals "1".
                    filterRules.Add(
                        new
                        {
                            member = $"{dataSetTableName}.IsOperating",
                            @operator = "equals",
                            values = new List<string> { "1" }
                        }
                    );
                }
                #endregion


                #region X-axis labelling
                // Time period by hour, day, week, month, quarter
                // Generate the array list first.
                var intervalTime = new DateTime();
                var xAxis = new List<string>();
                // Labels count positions from 1 instead of naming calendar periods, so the main
                // range and the comparison range line up by ordinal.
                var i2 = 1;

                DateTime start, end;
                switch (payload.TimeInterval)
                {
                    case "quarter":
                        // Maps a month to the first month of its quarter. Month 5 gives (7/3 −
                        // 1)·3 + 1 = 4, and month 12 gives (14/3 − 1)·3 + 1 = 10. The end is the
                        // last millisecond of the first month of the end quarter. The loop emits
                        // one label per quarter start that is not later than that end.
                        start = new DateTime(startDate.Year, ((startDate.Month + 2) / 3 - 1) * 3 + 1, 1);
                        end = new DateTime(endDate.Year, ((endDate.Month + 2) / 3 - 1) * 3 + 1, 1).AddMonths(1).AddMilliseconds(-1);

                        intervalTime = start;
                        while (intervalTime <= end)
                        {
                            xAxis.Add($"Quarter {i2}");
                            i2++;
                            intervalTime = intervalTime.AddMonths(3);
                        }
                        break;
                    case "month":
                        // Emits one label per calendar month from the start month through the end
                        // month inclusive. For example, months 3 to 5 give Month 1, Month 2 and
                        // Month 3.
                        start = new DateTime(startDate.Year, startDate.Month, 1);
                        end = new DateTime(endDate.Year, endDate.Month, 1).AddMonths(1).AddMilliseconds(-1);

                        intervalTime = start;
                        while (intervalTime <= end)
                        {
                            xAxis.Add($"Month {i2}");
                            i2++;
                            intervalTime = intervalTime.AddMonths(1);
                        }
                        break;
                    case "week":
                        // Steps in 7-day jumps from the start day while still within the end. A
                        // 10-day range yields offsets 0 and 7, which is two labels.
                        start = startDate;
                        end = endDate;

                        intervalTime = start;
                        while (intervalTime <= end)
                        {
                            xAxis.Add($"Week {i2}");
                            i2++;
                            intervalTime = intervalTime.AddDays(7);
                        }
                        break;
                    case "day":
                        // Since endDate is the last millisecond of its day, the end day gets a
                        // label. For example, the 1st through the 3rd gives Day 1 to Day 3.
                        start = startDate;
                        end = endDate;

                        intervalTime = start;
                        while (intervalTime <= end)
                        {
                            xAxis.Add($"Day {i2}");
                            i2++;
                            intervalTime = intervalTime.AddDays(1);
                        }
                        break;
                    case "hour":
                        // Hourly labels do not depend on the requested range. The fixed date only
                        // drives a 24-step loop that produces "00:00" through "23:00".
                        start = new DateTime(1900, 1, 1, 0, 0, 0);
                        end = new DateTime(1900, 1, 2, 0, 0, 0);

                        intervalTime = start;
                        while (intervalTime < end)
                        {
                            xAxis.Add($"{intervalTime.ToString("HH:mm")}");
                            intervalTime = intervalTime.AddHours(1);
                        }
                        break;
                    default:
                        // Any other interval, including none, steps a year at a time from the
                        // first day of the start month to the first day of the end month. A range
                        // of less than twelve months therefore gives a single "Year 1" label.
                        start = new DateTime(startDate.Year, startDate.Month, 1);
                        end = new DateTime(endDate.Year, endDate.Month, 1);

                        intervalTime = start;
                        while (intervalTime <= end)
                        {
                            xAxis.Add($"Year {i2}");
                            i2++;
                            intervalTime = intervalTime.AddYears(1);
                        }
                        break;
                }
                #endregion


                // The main range is added first and the comparison range second. Returned rows
                // carry ResponseIndex 0 and 1 in that same order, and the code below splits them
                // on that index.
                var timeline = new List<List<string>>();
                
                // The T and Z in the format string are literal characters. The local times are
                // labelled Z without being converted to UTC.
                timeline.Add(
                    new List<string>
                    {
                        startDate.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"),
                        endDate.ToString("yyyy-MM-ddTHH:mm:ss.fffZ")
                    }
                );
                timeline.Add(
                    new List<string>
                    {
                        compareStartDate.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"),
                        compareEndDate.ToString("yyyy-MM-ddTHH:mm:ss.fffZ")
                    }
                );

                // A single time dimension carries both date ranges. The granularity is the raw
                // requested interval, which may be null.
                timeDimensions = new List<object>
                {
                    new
                    {
                        dimension = $"{dataSetTableName}.Time",
                        compareDateRange = timeline,
                        granularity = payload.TimeInterval
                    }
                };

                // These dimension columns are requested alongside the measure columns in
                // dataSetTableKey.
                dataSetTableField = new List<string>
                {
                    $"{dataSetTableName}.AreaId",
                    $"{dataSetTableName}.AreaName",
                    $"{dataSetTableName}.BranchId",
                    $"{dataSetTableName}.BranchName",
                    $"{dataSetTableName}.CompanyId",
                    $"{dataSetTableName}.CompanyName",
                    $"{dataSetTableName}.IsOperating",
                    $"{dataSetTableName}.OperateDate",
                    $"{dataSetTableName}.Time"
                };


                // Loads rows for both ranges in one call. The table, fields, measures, filters and
                // time dimension built above are passed in together.
                var dataSet = new List<ChartData>();

                /* Load data based on Date range */
                dataSet = GetChartDataList(encryptedAToken, true, dataSetTableName, dataSetTableField, dataSetTableKey, filterRules, timeDimensions);

                // Each range is grouped on its own bounds so that its bucket labels (TempData)
                // match the relative xAxis labels.
                var chartData = GroupChartData(dataSet.Where(w => w.ResponseIndex == 0).ToList(), startDate, endDate, payload.TimeInterval);
                var chartDataCompare = GroupChartData(dataSet.Where(w => w.ResponseIndex == 1).ToList(), compareStartDate, compareEndDate, payload.TimeInterval);

                var returnData = new List<TimeSeriesComparisonResponse>();
                // For each label, the value is the sysStr projection of the bucket with the same
                // TempData, evaluated by dynamic LINQ. A label with no bucket yields 0. With
                // several metrics, the projection returns an object holding one member per metric
                // instead of a single number.
                foreach (var i in xAxis)
                {
                    returnData.Add(new TimeSeriesComparisonResponse
                    {
                        Time = i,
                        Value = chartData.AsQueryable().Where(w => w.TempData.Equals(i)).Select(sysStr).FirstOrDefault() ?? 0,
                        CompareValue = chartDataCompare.AsQueryable().Where(w => w.TempData.Equals(i)).Select(sysStr).FirstOrDefault() ?? 0
                    });
                }

                var result = new Object();
                // Wraps the list in a "data" property before it is placed in the response.
                result = new
                {
                    data = returnData
                };

                apiResponse.Status = 200;
                apiResponse.Message = "OK";
                apiResponse.Data = result;
            }
            catch (Exception ex)
            {
                // Error holds the raw exception message, and Message holds the details produced by
                // Utility.ProcessExceptionDetails.
                apiResponse.Status = 500;
                apiResponse.Error = ex.Message;
                apiResponse.Message = Helpers.Utility.ProcessExceptionDetails(ex);
            }

            // Failures inside the try block are returned through the response object instead of
            // being rethrown to the caller.
            return apiResponse;
        }
    }
}
