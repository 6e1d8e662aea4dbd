/*
 * Turns a charting request into time-bucketed metric data. It reads the filter members from a JSON
 * body, works out the date ranges and the list of expected bucket labels, and picks a data cube
 * with its columns and dimensions. It then fetches rows through DashboardService.GetChartDataList,
 * merges them per bucket and pads any bucket that has no rows. All of this runs inside
 * LoadChartData. The QueryDataService built in the constructor is used only for weekly charts, to
 * find the company whose financial week start shifts the week labels. Any exception becomes a
 * status 500 ApiResponse instead of escaping to the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Dynamic.Core;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using DataManagerAPI.Helpers;
using DataManagerAPI.Databases;
using DataManagerAPI.ViewModels;
using System.Globalization;
using ApiResponse = VelbeMex.ViewModel.ApiResponse;

namespace DataManagerAPI.Service
{
    public class ChartService
    {
        /// <summary>
        /// Lets the weekly sort order by an expression (Int32.Parse of a part of Time), not only by a property.
        /// </summary>
        private static readonly ParsingConfig OrderByExpression = new ParsingConfig { RestrictOrderByToPropertyOrField = false };

        /// <summary>
        /// Builds the QueryDataService over the given context. LoadChartData uses it only in its
        /// weekly branch, to resolve branches, areas and company settings.
        /// </summary>
        public ChartService(Databases.RetailCamControlPanel.RetailCamControlPanelContext retailCamControlPanelContext)
        {
            queryDataService = new QueryDataService(retailCamControlPanelContext);
        }

        private readonly QueryDataService queryDataService;

        /// <summary>
        /// Steps run in this order: parse the filters, derive the date windows, build the bucket
        /// labels, choose the cube and columns, fetch and group the rows, pad missing buckets, then
        /// project the requested metrics. Everything after parsing reads the ChartPayload filled in
        /// the first loop.
        /// </summary>
        public ApiResponse LoadChartData([FromBody] JToken requestBody, string encryptedAToken)
        {
            ApiResponse apiResponse = new ApiResponse();

            try
            {
                ChartPayload chartPayload = new ChartPayload()
                {
                    Entities = new Entities()
                };

                // If the body has no query.filters, this is null and the Count call below throws.
                // The catch block then turns that into a 500 response.
                var filters = requestBody["query"]["filters"];

                for (int i = 0; i < filters.Count(); i++)
                {
                    // Member names are matched after trimming and lowercasing. Unknown members are
                    // ignored, and a repeated member overwrites the earlier value.
                    switch (filters[i]["member"].ToString().Trim().ToLower())
                    {
                        case "timeinterval":
                            // ToString(Formatting.None) on a string token yields the JSON text
                            // with its quotes, so the quotes are stripped to leave the bare value.
                            chartPayload.TimeInterval = filters[i]["values"][0].ToString(Formatting.None).Replace("\"", "");
                            break;

                        case "startdatetime":
                            // Turns an ISO text such as "2023-01-05T00:00:00Z" into "2023-01-05
                            // 00:00:00" for Convert.ToDateTime. For weekly charts this member
                            // carries a week number instead, which is parsed at the week case.
                            chartPayload.StartDateTime = filters[i]["values"][0].ToString(Formatting.None).Replace("\"", "").Replace("T", " ").Replace("Z", "");
                            break;

                        case "enddatetime":
                            chartPayload.EndDateTime = filters[i]["values"][0].ToString(Formatting.None).Replace("\"", "").Replace("T", " ").Replace("Z", "");
                            break;

                        case "compareyears":
                            // CompareYears must hold integer year strings. Min and Max below throw
                            // on an empty list, and int.Parse throws on non-numbers, so either
                            // case ends in a 500 response.
                            chartPayload.CompareYears = filters[i]["values"].Values<string>().ToList();
                            break;

                        case "metric":
                            chartPayload.Metric = filters[i]["values"].Values<string>().ToList();
                            break;

                        case "entities":
                            chartPayload.Entities.EntityGranularity = filters[i]["values"][0]["EntityGranularity"].ToString(Formatting.None).Replace("\"", "");
                            // The explicit bool cast throws if AllEntity is missing or not a
                            // boolean.
                            chartPayload.Entities.AllEntity = (bool)filters[i]["values"][0]["AllEntity"];
                            chartPayload.Entities.EntityIds = filters[i]["values"][0]["EntityIds"].Values<string>().ToList();
                            break;
                        case "stacked":
                            chartPayload.Stacked = (bool)filters[i]["values"][0];
                            break;
                    }
                }

                // A missing start falls back to 30 days before today. A weekly request replaces
                // its week number with 1 January of the current year, so Convert.ToDateTime still
                // receives a date. Otherwise the parsed start text is used as given.
                var startDateTime = !chartPayload.StartDateTime.IsNullOrEmpty() ? chartPayload.TimeInterval != "week" ? chartPayload.StartDateTime : new DateTime(DateTime.Now.Year, 1, 1).ToString() : DateTime.Today.AddDays(-30).ToString();
                var utcDateStart = Convert.ToDateTime(startDateTime).Date;

                // A missing end falls back to yesterday. A weekly request uses 31 December of the
                // current year, and any other request uses the given end text.
                var endDateTime = !chartPayload.EndDateTime.IsNullOrEmpty() ? chartPayload.TimeInterval != "week" ? chartPayload.EndDateTime : new DateTime(DateTime.Now.Year, 1, 1).AddYears(1).AddDays(-1).ToString() : DateTime.Today.AddDays(-1).ToString();
                // Stretches the end to the last millisecond of its day, so 2023-03-15 becomes
                // 2023-03-15 23:59:59.999.
                var utcDateEnd = Convert.ToDateTime(endDateTime).Date.AddDays(1).AddMilliseconds(-1);

                var sourceCube = string.Empty;
                List<object> chartFilters = new List<object>();

                List<string> metricColumns = new List<string>();
                List<string> metricGroups = new List<string>();
                List<object> chartTimeDimentions = new List<object>();
                // These three lists choose the source cube below. Their union in
                // singleMetricColumns decides which requested metrics are projected at the end.
                List<string> pfcPsyList = new List<string>() { "pfc01", "pfc01_1", "pfc01_11", "pfc01_12", "pfc01_21", "pfc02", "pfc02_1", "pfc02_11", "pfc02_12", "pfc02_21", "sfc03_1", "pfc05", "pfc05_11", "pso01", "pso01_1", "pso01_11", "pso01_12", "pso01_21", "pso05_1", "pso05_11", "pso05_12", "pso05_21" };
                List<string> psoList = new List<string>() { "pso05", "sso02", "ssu02", "pso08", "ssu03", "ssu06" };
                List<string> areaGroupOccupancyList = new List<string>() { "ssu01", "ssu01_avg", "ssu01_max", "ssu05" };
                List<string> singleMetricColumns = new List<string>();

                singleMetricColumns.AddRange(pfcPsyList);
                singleMetricColumns.AddRange(psoList);
                singleMetricColumns.AddRange(areaGroupOccupancyList);

                var compareYears = new List<string>();

                // Only the month is taken from the parsed dates, and the years come from
                // CompareYears. With years 2022 and 2023, start 2023-03-10 and end 2023-05-20,
                // this window runs from 2022-03-01 to 2023-05-31 23:59:59.999.
                var selectedMetricsYearStart = chartPayload.CompareYears.Min(o => int.Parse(o)).ToString();
                var selectedMetricsMonthStart = utcDateStart.ToString("MM");
                var dateStartForPso = new DateTime(int.Parse(selectedMetricsYearStart), int.Parse(selectedMetricsMonthStart), 1);

                var selectedMetricsYearEnd = chartPayload.CompareYears.Max(o => int.Parse(o)).ToString();
                var selectedMetricsMonthEnd = utcDateEnd.ToString("MM");
                var dateEndForPso = new DateTime(int.Parse(selectedMetricsYearEnd), int.Parse(selectedMetricsMonthEnd), 1).AddMonths(1).AddMilliseconds(-1);

                // Area-group windows cover the start-to-end months of the earliest year
                // (2022-03-01 to 2022-05-31 in the example) and of the latest year (2023-03-01 to
                // 2023-05-31 here and below).
                var dateStartForAreaGroup = new DateTime(int.Parse(selectedMetricsYearStart), int.Parse(selectedMetricsMonthStart), 1);
                var dateEndForAreaGroup = new DateTime(int.Parse(selectedMetricsYearStart), int.Parse(selectedMetricsMonthEnd), 1).AddMonths(1).AddMilliseconds(-1);

                var dateStartForMetricData = new DateTime(int.Parse(selectedMetricsYearEnd), int.Parse(selectedMetricsMonthStart), 1);
                var dateEndForMetricData = new DateTime(int.Parse(selectedMetricsYearEnd), int.Parse(selectedMetricsMonthEnd), 1).AddMonths(1).AddMilliseconds(-1);


                DateTime dateTimeComparer = new DateTime();

                // Names the cube dimension that the equality filter at the end compares against
                // the compareYears labels.
                var firstIndexFilter = string.Empty;
                switch (chartPayload.TimeInterval)
                {
                    // The walk starts and ends inside the same compare year, so stepping by one
                    // year adds one label per year. With years 2022 and 2023 and start month 3,
                    // the labels are "2022-03-01" and "2023-03-01".
                    case "year":
                        firstIndexFilter = "Year";
                        for (int i = 0; i < chartPayload.CompareYears.Count(); i++)
                        {
                            var dateStart = new DateTime(int.Parse(chartPayload.CompareYears[i]), utcDateStart.Month, 1);
                            var dateEnd = new DateTime(int.Parse(chartPayload.CompareYears[i]), utcDateEnd.Month, 1).AddMonths(1).AddMilliseconds(-1);

                            dateTimeComparer = dateStart;
                            while (dateTimeComparer <= dateEnd)
                            {
                                compareYears.Add(dateTimeComparer.AddYears(int.Parse(chartPayload.CompareYears[i]) - dateTimeComparer.Year).ToString("yyyy-MM-dd"));
                                dateTimeComparer = dateTimeComparer.AddYears(1);
                            }
                        }
                        break;
                    case "quarter":
                        firstIndexFilter = "YearQuarter";
                        for (int i = 0; i < chartPayload.CompareYears.Count(); i++)
                        {
                            // Rounds a month down to the first month of its quarter: month 5 gives
                            // 3*((7/3)-1)+1 = 4, and month 12 gives 10.
                            var dateStart = new DateTime(int.Parse(chartPayload.CompareYears[i]), 3 * ((utcDateStart.Month + 2) / 3 - 1) + 1, 1);
                            // The end is the last moment of the first month of the end quarter.
                            // With start month 5 and end month 8, the walk adds 04-01 and 07-01,
                            // then stops at 10-01.
                            var dateEnd = new DateTime(int.Parse(chartPayload.CompareYears[i]), 3 * ((utcDateEnd.Month + 2) / 3 - 1) + 1, 1).AddMonths(1).AddMilliseconds(-1);

                            dateTimeComparer = dateStart;
                            while (dateTimeComparer <= dateEnd)
                            {
                                compareYears.Add(dateTimeComparer.AddYears(int.Parse(chartPayload.CompareYears[i]) - dateTimeComparer.Year).ToString("yyyy-MM-dd"));
                                dateTimeComparer = dateTimeComparer.AddMonths(3);
                            }
                        }
                        break;

                    case "month":
                        firstIndexFilter = "YearMonth";
                        // Adds the first day of each month from the start month to the end month
                        // of every compare year, so months 3 to 5 give 03-01, 04-01 and 05-01. If
                        // the end month is before the start month, the year adds nothing.
                        for (int i = 0; i < chartPayload.CompareYears.Count(); i++)
                        {
                            var dateStart = new DateTime(int.Parse(chartPayload.CompareYears[i]), utcDateStart.Month, 1);
                            var dateEnd = new DateTime(int.Parse(chartPayload.CompareYears[i]), utcDateEnd.Month, 1).AddMonths(1).AddMilliseconds(-1);

                            dateTimeComparer = dateStart;
                            while (dateTimeComparer <= dateEnd)
                            {
                                compareYears.Add(dateTimeComparer.AddYears(int.Parse(chartPayload.CompareYears[i]) - dateTimeComparer.Year).ToString("yyyy-MM-dd"));
                                dateTimeComparer = dateTimeComparer.AddMonths(1);
                            }
                        }
                        break;

                    case "week":
                        firstIndexFilter = "Week";
                        // For weekly charts the start and end members hold week numbers, which
                        // must parse as integers.
                        var startWeek = Int32.Parse(chartPayload.StartDateTime.ToString());
                        var endWeek = Int32.Parse(chartPayload.EndDateTime.ToString());
                        // Only the lower start bound and the upper end bound are checked. The
                        // exception is caught below, and its message goes back in the 500
                        // response.
                        if (startWeek < 1 || endWeek > 53)
                        {
                            throw new ArgumentOutOfRangeException("values", "Week numbers must be between 1 and 53.");
                        }
                        for (int i = 0; i < chartPayload.CompareYears.Count(); i++)
                        {
                            for (int j = Int32.Parse(chartPayload.StartDateTime.ToString()); j <= Int32.Parse(chartPayload.EndDateTime.ToString()); j++)
                            {
                                // Labels have the form "2023 Week 5", one for each compare year
                                // and week in the range. They are matched against the cube's Week
                                // dimension.
                                compareYears.Add(chartPayload.CompareYears[i] + " Week " + j);
                            }
                        }
                        break;

                    case "day":
                        // Adds every day from the first of the start month to the last day of the
                        // end month, so February 2024 alone adds 29 labels.
                        firstIndexFilter = "YearMonthDay";
                        for (int i = 0; i < chartPayload.CompareYears.Count(); i++)
                        {
                            var dateStart = new DateTime(int.Parse(chartPayload.CompareYears[i]), utcDateStart.Month, 1);
                            var dateEnd = new DateTime(int.Parse(chartPayload.CompareYears[i]), utcDateEnd.Month, 1).AddMonths(1).AddMilliseconds(-1);

                            dateTimeComparer = dateStart;
                            while (dateTimeComparer <= dateEnd)
                            {
                                compareYears.Add(dateTimeComparer.AddYears(int.Parse(chartPayload.CompareYears[i]) - dateTimeComparer.Year).ToString("yyyy-MM-dd"));
                                dateTimeComparer = dateTimeComparer.AddDays(1);
                            }
                        }
                        break;
                    // An unknown or missing interval is treated like a yearly chart.
                    default:
                        firstIndexFilter = "Year";
                        for (int i = 0; i < chartPayload.CompareYears.Count(); i++)
                        {
                            var dateStart = new DateTime(int.Parse(chartPayload.CompareYears[i]), utcDateStart.Month, 1);
                            var dateEnd = new DateTime(int.Parse(chartPayload.CompareYears[i]), utcDateEnd.Month, 1).AddMonths(1).AddMilliseconds(-1);

                            dateTimeComparer = dateStart;
                            while (dateTimeComparer <= dateEnd)
                            {
                                compareYears.Add(dateTimeComparer.AddYears(int.Parse(chartPayload.CompareYears[i]) - dateTimeComparer.Year).ToString("yyyy-MM-dd"));
                                dateTimeComparer = dateTimeComparer.AddYears(1);
                            }
                        }
                        break;
                }

                // Checked before the area-group metrics, so a request that mixes both kinds uses
                // the occupancy metric cube. In that case the block at the next branch check is
                // skipped, and the groups and time dimension stay empty.
                if (chartPayload.Metric.Select(x => x.ToLower()).Intersect(psoList, StringComparer.OrdinalIgnoreCase).Any())
                {
                    sourceCube = "site_area_occupancy_metric_data";
                    metricColumns = new List<string>() {
                        sourceCube + ".PSO05",
                        sourceCube + ".PSO05_T2",
                        sourceCube + ".SSO02",
                        sourceCube + ".PSO08",
                        sourceCube + ".SSU02",
                        sourceCube + ".SSU03",
                        sourceCube + ".SSU06"
                    };
                }
                else if (chartPayload.Metric.Select(x => x.ToLower()).Intersect(areaGroupOccupancyList, StringComparer.OrdinalIgnoreCase).Any())
                {
                    // Area-group requests get their own groups and a compareDateRange. Only the
                    // earliest and the latest compare years get a range; years in between are
                    // covered only by the label filter.
                    sourceCube = "areagroup_occupancy_15minute";
                    metricColumns = new List<string>() {
                        sourceCube + ".SSU01",
                        sourceCube + ".OccupiedSpaceCount",
                        sourceCube + ".SpaceCount",
                        sourceCube + ".SSU05",
                        sourceCube + ".FullyOccupiedDuration",
                        sourceCube + ".Duration"
                    };
                    metricGroups = new List<string>()
                    {
                        sourceCube + ".AreaGroupId",
                        sourceCube + ".AreaGroupName",
                        sourceCube + ".BranchId",
                        sourceCube + ".CompanyId",
                        sourceCube + ".IsOperating",
                        sourceCube + ".OperateDate",
                        sourceCube + ".Time",
                        sourceCube + ".Week",
                        sourceCube + ".Year",
                        sourceCube + ".YearQuarter",
                        sourceCube + ".YearMonth",
                        sourceCube + ".YearMonthWeek",
                        sourceCube + ".YearMonthDay"
                    };

                    List<List<string>> timedimension = new List<List<string>>();
                    timedimension.Add(new List<string>() { dateStartForPso.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"), dateEndForAreaGroup.ToString("yyyy-MM-ddTHH:mm:ss.fffZ") });
                    timedimension.Add(new List<string>() { dateStartForMetricData.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"), dateEndForMetricData.ToString("yyyy-MM-ddTHH:mm:ss.fffZ") });

                    chartTimeDimentions = new List<object>()
                    {
                        new
                        {
                            dimension = sourceCube + ".Time",
                            compareDateRange = timedimension,
                            granularity = chartPayload.TimeInterval
                        }
                    };
                }
                else
                {
                    // Counting metrics, and any request with no recognised metric, come from a
                    // weekly or monthly cube depending on the interval.
                    sourceCube = chartPayload.TimeInterval == "week" ? "site_area_week_counting_data" : "site_area_month_counting_data";
                    metricColumns = new List<string>() {
                        sourceCube + ".PFC01",
                        sourceCube + ".PFC01_1",
                        sourceCube + ".PFC01_11",
                        sourceCube + ".PFC01_12",
                        sourceCube + ".PFC01_21",
                        sourceCube + ".PFC02",
                        sourceCube + ".PFC02_1",
                        sourceCube + ".PFC02_11",
                        sourceCube + ".PFC02_12",
                        sourceCube + ".PFC02_21",
                        sourceCube + ".SFC03_1",
                        sourceCube + ".PFC05",
                        sourceCube + ".PFC05_11",
                        sourceCube + ".PSO01",
                        sourceCube + ".PSO01_1",
                        sourceCube + ".PSO01_11",
                        sourceCube + ".PSO01_12",
                        sourceCube + ".PSO01_21",
                        sourceCube + ".PSO05_1",
                        sourceCube + ".PSO05_11",
                        sourceCube + ".PSO05_12",
                        sourceCube + ".PSO05_21"
                    };
                }

                // Weekly requests get a Week group and no time dimension, so only the Week label
                // filter limits their rows. Other requests get one dateRange from the earliest
                // year's start month to the latest year's end month.
                if (!chartPayload.Metric.Select(x => x.ToLower()).Intersect(areaGroupOccupancyList, StringComparer.OrdinalIgnoreCase).Any())
                {
                    if (chartPayload.TimeInterval != "week")
                    {
                        metricGroups = new List<string>()
                        {
                            sourceCube + ".AreaId",
                            sourceCube + ".BranchId",
                            sourceCube + ".CompanyId",
                            sourceCube + ".Time",
                            sourceCube + ".Year",
                            sourceCube + ".YearQuarter",
                            sourceCube + ".YearMonth",
                            sourceCube + ".YearMonthWeek",
                            sourceCube + ".YearMonthDay"
                        };
                        chartTimeDimentions = new List<object>()
                        {
                            new
                            {
                                dimension = sourceCube + ".Time",
                                dateRange = new List<string>(){ dateStartForPso.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"), dateEndForPso.ToString("yyyy-MM-ddTHH:mm:ss.fffZ") },
                                granularity = chartPayload.TimeInterval
                            }
                        };
                    }
                    else
                    {
                        metricGroups = new List<string>()
                        {
                            sourceCube + ".AreaId",
                            sourceCube + ".BranchId",
                            sourceCube + ".CompanyId",
                            sourceCube + ".Time",
                            sourceCube + ".Week",
                            sourceCube + ".Year",
                            sourceCube + ".YearQuarter",
                            sourceCube + ".YearMonth",
                            sourceCube + ".YearMonthWeek",
                            sourceCube + ".YearMonthDay"
                        };
                    }
                }

                // Without AllEntity the rows are limited to the given ids. The ids are matched on
                // CompanyId for "company", on BranchId for "branch", and on AreaId for any other
                // granularity.
                if (!chartPayload.Entities.AllEntity)
                {
                    chartFilters.Add(new
                    {
                        member = chartPayload.Entities.EntityGranularity == "company" ? sourceCube + ".CompanyId" : chartPayload.Entities.EntityGranularity == "branch" ? sourceCube + ".BranchId" : sourceCube + ".AreaId",
                        @operator = "equals",
                        values = chartPayload.Entities.EntityIds
                    });
                }

                // Always added. For a monthly chart it compares the YearMonth dimension against
                // labels such as "2022-03-01".
                chartFilters.Add(new
                {
                    member = sourceCube + "." + firstIndexFilter,
                    @operator = "equals",
                    values = compareYears
                });

                var occupancyData = new List<ChartData>() { };

                occupancyData = DashboardService.GetChartDataList(
                    encryptedAToken,
                    false,
                    sourceCube,
                    metricGroups,
                    metricColumns,
                    chartFilters,
                    chartTimeDimentions
                );

                // Merges all rows of one bucket into a single row. A weekly bucket key joins the
                // row's Week label with its Time date, as in "2023 Week 5 - (30/01/2023)". Weekly
                // rows keep that key in Week, and their Time is set from the default DateTime.
                var combinedOccupancyData = occupancyData.GroupBy(item => new
                {
                    Time = chartPayload.TimeInterval == "year" ? item.Year
                        : chartPayload.TimeInterval == "quarter" ? item.YearQuarter
                        : chartPayload.TimeInterval == "month" ? item.YearMonth
                        : chartPayload.TimeInterval == "week" ? (item.Week + " - (" + item.Time.ToString("dd/MM/yyyy") + ")")
                        : item.YearMonthDay
                }).Select(grouping => new ChartData
                {
                    Time = DateTime.Parse((chartPayload.TimeInterval != "week") ? grouping.Key.Time : new DateTime().ToString()),
                    Week = chartPayload.TimeInterval == "week" ? grouping.Key.Time : "",
                    PFC01 = grouping.Sum(s => s.PFC01),
                    PFC01_1 = grouping.Sum(s => s.PFC01_1),
                    PFC01_11 = grouping.Sum(s => s.PFC01_11),
                    PFC01_12 = grouping.Sum(s => s.PFC01_12),
                    PFC01_21 = grouping.Sum(s => s.PFC01_21),
                    PFC02 = grouping.Sum(s => s.PFC02),
                    PFC02_1 = grouping.Sum(s => s.PFC02_1),
                    PFC02_11 = grouping.Sum(s => s.PFC02_11),
                    PFC02_12 = grouping.Sum(s => s.PFC02_12),
                    PFC02_21 = grouping.Sum(s => s.PFC02_21),
                    SFC03_1 = grouping.Sum(s => s.SFC03_1),
                    PFC05 = grouping.Sum(s => s.PFC05),
                    PFC05_11 = grouping.Sum(s => s.PFC05_11),
                    PSO01 = grouping.Sum(s => s.PSO01),
                    PSO01_1 = grouping.Sum(s => s.PSO01_1),
                    PSO01_11 = grouping.Sum(s => s.PSO01_11),
                    PSO01_12 = grouping.Sum(s => s.PSO01_12),
                    PSO01_21 = grouping.Sum(s => s.PSO01_21),
                    PSO05_1 = grouping.Sum(s => s.PSO05_1),
                    PSO05_11 = grouping.Sum(s => s.PSO05_11),
                    PSO05_12 = grouping.Sum(s => s.PSO05_12),
                    PSO05_21 = grouping.Sum(s => s.PSO05_21),
                    PSO05 = grouping.Sum(s => s.PSO05),
                    PSO05_T2 = grouping.Max(s => s.PSO05_T2),
                    SSO02 = grouping.Sum(s => s.SSO02),
                    PSO08 = grouping.Sum(s => s.PSO05) / grouping.Count(),
                    SSU02 = grouping.Sum(s => s.PSO05 >= 1 ? 1 : 0) * 900,
                    SSU03 = grouping.Sum(s => s.PSO05 >= 1 ? 1d : 0d) / grouping.Count() * 100,
                    SSU06 = grouping.Sum(s => s.PSO05 > s.PSO05_T2 ? 1d : 0d) / grouping.Count() * 100,
                    SSU01 = grouping.Sum(s => s.OccupiedSpaceCount) * 100 / grouping.Sum(s => s.SpaceCount),
                    SSU01_AVG = grouping.Sum(s => s.OccupiedSpaceCount) * 100 / grouping.Sum(s => s.SpaceCount),
                    SSU01_MAX = grouping.Max(s => s.SSU01),
                    SSU05 = grouping.Sum(s => s.FullyOccupiedDuration) * 100 / grouping.Sum(s => s.Duration)
                }).OrderBy(item => item.Time).ToList();

                // Keeps, in request order and without duplicates, the requested metrics that are
                // known single columns, joined as text such as "pfc01,pso05". If the text is
                // empty, the whole rows are returned.
                var checkedColumns = string.Join(",", chartPayload.Metric.Select(x => x.ToLower()).Intersect(singleMetricColumns, StringComparer.OrdinalIgnoreCase));
                if (chartPayload.TimeInterval != "week")
                {
                    // Adds an empty row for each expected date that no merged row has. These rows
                    // are appended after the sorted ones and are only put in order by the
                    // projection below.
                    foreach (var date in compareYears)
                    {
                        if (combinedOccupancyData.Where(w => w.Time.Equals(DateTime.Parse(date))).Count() == 0)
                        {
                            combinedOccupancyData.Add(new ChartData()
                            {
                                Time = DateTime.Parse(date)
                            });
                        }
                    }
                }
                else
                {
                    // Weekly labels show the Monday of each week counted from the company's
                    // financial week start, so the company id is resolved first.
                    long branchId = 0;
                    long companyId = 0;
                    var monday = new DateTime();
                    int firstWeek = 00;

                    if (chartPayload.Entities.EntityGranularity == "company")
                    {
                        // Only the first id is used; it must parse as a 64-bit integer.
                        companyId = Int64.Parse(chartPayload.Entities.EntityIds.First());
                    }
                    else if (chartPayload.Entities.EntityGranularity == "branch")
                    {
                        var ffbranches = queryDataService.GetFfbranchesWhere(w => chartPayload.Entities.EntityIds.Contains(w.Id.ToString())).FirstOrDefault();
                        if (ffbranches != null)
                        {
                            companyId = ffbranches.CompanyId;
                        }
                    }
                    else
                    {
                        // If no area matches, branchId stays 0. The lookup on the next line uses
                        // First and throws when no branch has that id, which ends in a 500
                        // response.
                        var ffareas = queryDataService.GetFfareasWhere(w => chartPayload.Entities.EntityIds.Contains(w.Id.ToString())).FirstOrDefault();
                        if (ffareas != null)
                        {
                            branchId = ffareas.BranchId;
                        }
                        var ffbranches = queryDataService.GetFfbranchesWhere(w => w.Id == branchId).First();
                        if (ffbranches != null)
                        {
                            companyId = ffbranches.CompanyId;
                        }
                    }


                    // Without company settings, monday stays at the default DateTime, which falls
                    // in ISO week 1. With firstWeek at 1, each week number maps to itself, except
                    // that week 53 maps to week 1.
                    var companySettings = queryDataService.GetCompanySettingsWhere(w => w.CompanyId == companyId).FirstOrDefault();
                    if (companySettings != null)
                    {
                        monday = DateTime.ParseExact(companySettings.FinancialWeekDate, "dd/MM/yyyy", CultureInfo.InvariantCulture);
                    }
                    firstWeek = ISOWeek.GetWeekOfYear(monday);

                    for (int i = 0; i < chartPayload.CompareYears.Count(); i++)
                    {
                        for (int j = Int32.Parse(chartPayload.StartDateTime.ToString()); j <= Int32.Parse(chartPayload.EndDateTime.ToString()); j++)
                        {
                            // Maps the requested week number onto an ISO week counted from the
                            // company's first financial week. With firstWeek = 10, j = 1 gives (1
                            // + 52 - 10) % 52 + 1 = 44, j = 9 gives 52 and j = 10 gives 1.
                            var companyWeek = (j + 52 - firstWeek) % 52 + 1;
                            var theMonday = ISOWeek.ToDateTime(int.Parse(chartPayload.CompareYears[i]), companyWeek, DayOfWeek.Monday);

                            // Builds the same label form as the weekly grouping key, so a bucket
                            // with data is matched and only missing weeks get a placeholder row.
                            var datestring = chartPayload.CompareYears[i] + " Week " + j + " - (" + theMonday.ToString("dd/MM/yyyy") + ")";

                            if (combinedOccupancyData.Where(w => w.Week.Equals(datestring)).Count() == 0)
                            {
                                combinedOccupancyData.Add(new ChartData()
                                {
                                    Week = datestring
                                });
                            }
                        }
                    }

                }


                var sortedData = new object();
                // With no recognised single column requested, the merged rows are returned with
                // all their members.
                if (checkedColumns.IsNullOrEmpty())
                {
                    sortedData = new
                    {
                        data = combinedOccupancyData
                    };
                }
                else
                {
                    if (chartPayload.TimeInterval != "week")
                    {
                        sortedData = new
                        {
                            data = combinedOccupancyData.AsQueryable().Select("new (Time, " + checkedColumns + ")").OrderBy("Time")
                        };
                    }
                    else
                    {
                        sortedData = new
                        {
                            data = combinedOccupancyData.AsQueryable().Select("new (Week as Time, " + checkedColumns + ")").OrderBy(OrderByExpression, @"Int32.Parse(Time.Substring(0, Time.IndexOf("" "")))").ThenBy(OrderByExpression, @"Int32.Parse(Time.Substring(Time.IndexOf("" "", Time.IndexOf("" "") + 1) + 1, Time.IndexOf("" "", Time.IndexOf("" "", Time.IndexOf("" "") + 1) + 1) - (Time.IndexOf("" "", Time.IndexOf("" "") + 1) + 1)))")
                        };
                    }
                }
                apiResponse.Status = 200;
                apiResponse.Message = "OK";
                apiResponse.Data = sortedData;
            }
            catch (Exception ex)
            {
                // Every failure, from a missing filter to a parse error or a lookup with no match,
                // ends here. The raw message goes in Error, and the processed details go in
                // Message.
                apiResponse.Status = 500;
                apiResponse.Error = ex.Message;
                apiResponse.Message = Utility.ProcessExceptionDetails(ex);
            }
            return apiResponse;
        }
    }
}
