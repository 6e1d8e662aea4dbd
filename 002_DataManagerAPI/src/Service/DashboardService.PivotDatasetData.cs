/*
 * Builds a pivot-style dataset response from a cube-style query body. The filter entries are
 * copied into a DatasetPayload. Granularity and time-resolution codes then become cube dimensions,
 * each paired with a projection column. Fixed operating and company filters and a time range are
 * added before rows are fetched through GetDatasetData. The rows are projected with a dynamic LINQ
 * select ordered by Time, and any exception becomes a 500 ApiResponse instead of propagating.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataManagerAPI.Helpers;
using DataManagerAPI.ViewModels;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Linq.Dynamic.Core;
using ApiResponse = VelbeMex.ViewModel.ApiResponse;

namespace DataManagerAPI.Service
{
    public partial class DashboardService
    {
        /// <summary>
        /// The encrypted token is only passed on to GetDatasetData, and the body is read only
        /// through its query.filters array.
        /// </summary>
        public ApiResponse LoadPivotDatasetData([FromBody] JToken requestBody, string encryptedAToken)
        {
            ApiResponse ret = new ApiResponse();

            try
            {
                DatasetPayload datasetPayload = new DatasetPayload();
                datasetPayload.Metric = new List<string>();
                datasetPayload.Granularity = new Granularity();
                datasetPayload.ComparisonPeriod = new List<string>();

                // If the query or filters key is missing, indexing throws and the request ends in
                // the 500 branch. Members not matched by the switch are ignored, and a repeated
                // member overwrites the earlier one.
                var filters = requestBody["query"]["filters"];
                for (var i = 0; i < filters.Count(); i++)
                {
                    var member = filters[i]["member"].ToString().Trim();
                    switch (member)
                    {
                        // Only the first value is used; it is serialized compactly and its quotes
                        // are stripped, so a JSON string or a number both end up as plain text.
                        case "CompanyId": datasetPayload.CompanyId = (filters[i]["values"][0]).ToString(Newtonsoft.Json.Formatting.None).Replace("\"", ""); break;
                        case "Dashboard": datasetPayload.Dashboard = (filters[i]["values"][0]).ToString(Newtonsoft.Json.Formatting.None).Replace("\"", ""); break;
                        case "DatasetCode": datasetPayload.DatasetCode = (filters[i]["values"][0]).ToString(Newtonsoft.Json.Formatting.None).Replace("\"", ""); break;
                        case "Metric": datasetPayload.Metric = filters[i]["values"].Values<string>().ToList(); break;
                        case "GranularityCode": datasetPayload.GranularityCode = filters[i]["values"].Values<string>().ToList(); break;
                        case "TimeResolution": datasetPayload.TimeResolution = filters[i]["values"].Values<string>().ToList(); break;
                        // A value shaped like yyyy-MM-ddTHH:mm:ssZ becomes yyyy-MM-dd HH:mm:ss, so
                        // Convert.ToDateTime reads it without the Z marker.
                        case "StartDateTime": datasetPayload.StartDateTime = (filters[i]["values"][0]).ToString(Newtonsoft.Json.Formatting.None).Replace("\"", "").Replace("T", " ").Replace("Z", ""); break;
                        case "EndDateTime": datasetPayload.EndDateTime = (filters[i]["values"][0]).ToString(Newtonsoft.Json.Formatting.None).Replace("\"", "").Replace("T", " ").Replace("Z", ""); break;
                    }
                }
                DateTime currentDatetime = System.DateTime.Today;
                // With no start given, the range starts two years and six months before today's
                // midnight. With no end given, it stops just before today's midnight, so today is
                // excluded.
                DateTime startDatetime = Convert.ToDateTime(datasetPayload.StartDateTime.IsNullOrEmpty() ? currentDatetime.AddYears(-2).AddMonths(-6).ToString() : datasetPayload.StartDateTime);
                DateTime endDatetime = Convert.ToDateTime(datasetPayload.EndDateTime.IsNullOrEmpty() ? currentDatetime.AddMilliseconds(-1).ToString() : datasetPayload.EndDateTime);

                string cubeSchema = "";
                List<object> filterQuery = new List<object>();
                List<string> dimension = new List<string>();
                List<string> aggregration = new List<string>();
                List<object> rangeQuery = new List<object>();
                List<string> combinedColumn = new List<string>();

                cubeSchema = datasetPayload.DatasetCode;

                // The codes are matched as whole list elements in the order 7, 11, 2, 3, so only
                // the first match applies. For example, codes 2 and 7 together give the site-group
                // layout.
                if (datasetPayload.GranularityCode.IndexOf("7") != -1)
                {
                    //Site group
                    cubeSchema = cubeSchema.Replace("site", "sitegroup");
                    // Each dimension added here has a matching entry in combinedColumn that
                    // selects the same field from the returned rows, so the two lists must stay in
                    // step.
                    dimension.Add(cubeSchema + ".BranchName");
                    dimension.Add(cubeSchema + ".SiteGroupName");
                    combinedColumn.Add("BranchName as Site");
                    combinedColumn.Add("SiteGroupName as SiteGroup");
                }
                else if (datasetPayload.GranularityCode.IndexOf("11") != -1)
                {
                    //Area group
                    cubeSchema = cubeSchema.Replace("area", "areagroup");
                    dimension.Add(cubeSchema + ".AreaName");
                    dimension.Add(cubeSchema + ".AreaGroupName");
                    combinedColumn.Add("AreaName as Area");
                    combinedColumn.Add("AreaGroupName as AreaGroup");
                }
                else if (datasetPayload.GranularityCode.IndexOf("2") != -1)
                {
                    //Site
                    dimension.Add(cubeSchema + ".BranchName");
                    combinedColumn.Add("BranchName as Site");
                }
                else if (datasetPayload.GranularityCode.IndexOf("3") != -1)
                {
                    //Area
                    dimension.Add(cubeSchema + ".AreaName");
                    combinedColumn.Add("AreaName as Area");
                }
                // Time is always added, because the range filter uses it and the final projection
                // is ordered by it.
                dimension.Add(cubeSchema + ".Time");
                combinedColumn.Add("Time");


                foreach (var tsl in datasetPayload.TimeResolution)
                {
                    // 1 Hour 2 Day  3 Week 4 Month 5 Quarter
                    switch (tsl)
                    {
                        case "1":
                            dimension.Add(cubeSchema + ".HourMinute");
                            combinedColumn.Add("HourMinute as Hour");
                            break;
                        case "2":
                            dimension.Add(cubeSchema + ".DateString");
                            combinedColumn.Add("DateString as Day");
                            break;
                        case "3":
                            dimension.Add(cubeSchema + ".WeekNumber");
                            combinedColumn.Add("WeekNumber as Week");
                            break;
                        case "4":
                            dimension.Add(cubeSchema + ".ShortMonthName");
                            combinedColumn.Add("ShortMonthName as Month");
                            break;
                        case "5":
                            break;
                        // Code 5 and unknown codes add no dimension, so their rows are not split
                        // by any extra time bucket.
                        default:
                            break;
                    }
                }
                List<List<string>> dateRange = new List<List<string>>();
                // There is a single start/end pair, formatted with milliseconds.
                dateRange.Add(new List<string>(new string[] { startDatetime.ToString("yyyy-MM-dd HH:mm:ss.fff"), endDatetime.ToString("yyyy-MM-dd HH:mm:ss.fff") }));
                rangeQuery = new List<object> { new { dimension = cubeSchema + ".Time", compareDateRange = dateRange } };
                // Every query keeps only operating rows of the requested company. If no CompanyId
                // filter was sent, the value list holds null.
                filterQuery.Add(new { member = cubeSchema + ".IsOperating", @operator = "equals", values = new List<string>(new string[] { "1" }) });
                filterQuery.Add(new { member = cubeSchema + ".CompanyId", @operator = "equals", values = new List<string>(new string[] { datasetPayload.CompanyId }) });

                //Metric
                var datasetProperties = typeof(DatasetData).GetProperties();
                foreach (var m in datasetPayload.Metric)
                {
                    // Metric names are checked case-insensitively against DatasetData's
                    // properties, because they are spliced into both cube member names and the
                    // dynamic select string. An unknown name throws and ends in the 500 branch
                    // with an Unknown metric message.
                    if (m == null || !datasetProperties.Any(p => string.Equals(p.Name, m, StringComparison.OrdinalIgnoreCase)))
                    {
                        throw new ArgumentException("Unknown metric: " + m);
                    }
                }
                // Each metric gets the schema as a prefix; for example, Sales becomes the schema
                // name followed by .Sales.
                List<string> metric = datasetPayload.Metric.Select(s => cubeSchema + "." + s).ToList();

                List<DatasetData> datasetData = new List<DatasetData>();
                datasetData = GetDatasetData(encryptedAToken, true, cubeSchema, dimension, metric, filterQuery, rangeQuery, new List<string> { "" });

                // For example, the columns BranchName as Site and Time with the metric Sales
                // produce the select new (BranchName as Site,Time,Sales), ordered by Time.
                var output = datasetData.AsQueryable().Select("new (" + string.Join(",", combinedColumn) + "," + String.Join(",", datasetPayload.Metric) + ")").OrderBy("Time");
                object obj = new object();

                obj = new { query = output };

                ret.Status = 200;
                ret.Message = "OK";
                ret.Data = obj;

            }
            catch (Exception ex)
            {
                // Error holds the raw exception message, while Message holds the text built by
                // Utility.ProcessExceptionDetails.
                ret.Status = 500;
                ret.Error = ex.Message;
                ret.Message = Utility.ProcessExceptionDetails(ex);
            }
            return ret;
        }
    }
}
