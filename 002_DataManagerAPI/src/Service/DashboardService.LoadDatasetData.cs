/*
 * Turns a dashboard query in JSON into a query against a cube, fetches the rows and reshapes them
 * into the data for a time-series graph and a pivot table. The method first copies the
 * "query.filters" entries into a DatasetPayload. It then derives the date windows, picks entity
 * dimensions by granularity code and time windows by dashboard type, and adds the company and
 * operating filters. Next it calls the class's GetDatasetData twice, once for the graph and once
 * for the pivot, and projects both results with System.Linq.Dynamic.Core strings. Any exception is
 * caught and returned as a status-500 ApiResponse instead of being thrown.
 */
using DataManagerAPI.Helpers;
using DataManagerAPI.ViewModels;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq.Dynamic.Core;
using System.Linq;
using System.Text.RegularExpressions;
using ApiResponse = VelbeMex.ViewModel.ApiResponse;

namespace DataManagerAPI.Service
{
    public partial class DashboardService
    {
        /// <summary>
        /// Expects requestBody to hold "query.filters", an array of objects with "member" and
        /// "values". encryptedAToken is passed unchanged to every GetDatasetData call. On success
        /// the response carries status 200 and an object with dataForTimeSeriesGraph and
        /// dataForPivotTable.
        /// </summary>
        public ApiResponse LoadDatasetData([FromBody] JToken requestBody, string encryptedAToken)
        {
            ApiResponse apiResponse = new ApiResponse();

            // Everything runs inside this try, so a missing "query" or "filters" key, a date
            // string Convert.ToDateTime cannot parse, or a bad dynamic expression ends as a 500
            // response rather than an exception.
            try
            {
                // These members are read later without null checks, so they start as empty lists
                // and an empty Granularity. A request that omits them still gets through the
                // switches. A null GranularityCode or Dashboard simply falls to the default case.
                DataManagerAPI.ViewModels.DatasetPayload dataset = new DataManagerAPI.ViewModels.DatasetPayload();
                dataset.Metric = new List<string>();
                dataset.Granularity = new DataManagerAPI.ViewModels.Granularity();
                dataset.ComparisonPeriod = new List<string>();

                // Each entry's "member" names the field it sets and "values" holds its data; the
                // other keys of the request body are not read.
                JToken filters = requestBody["query"]["filters"];

                // Entries are applied in array order, so a repeated member overwrites the earlier
                // one. Unknown member names are ignored by the default case.
                for (var i = 0; i < filters.Count(); i++)
                {
                    string member = filters[i]["member"].ToString().Trim();

                    switch (member)
                    {
                        case "CompanyId":
                            // Only the first element of "values" is used, and any double-quote
                            // characters are stripped from its text.
                            dataset.CompanyId = filters[i]["values"][0].ToString().Replace("\"", "");
                            break;
                        case "Dashboard":
                            dataset.Dashboard = filters[i]["values"][0].ToString().Replace("\"", "");
                            break;
                        case "DatasetCode":
                            dataset.DatasetCode = filters[i]["values"][0].ToString().Replace("\"", "");
                            break;
                        case "Metric":
                            // Keeps only identifier-shaped names: a letter or underscore, then
                            // letters, digits or underscores. Null and non-matching values are
                            // dropped without error, so ["Visits", "Net Sales"] becomes
                            // ["Visits"]. These names are later joined into cube member names and
                            // dynamic Select strings.
                            dataset.Metric = filters[i]["values"].Values<string>().Where(s => s != null && Regex.IsMatch(s, "^[A-Za-z_][A-Za-z0-9_]*$")).ToList();
                            break;
                        case "Granularity":
                            // For Granularity, the first value is an object whose "Code" picks the
                            // entity switch below and whose "GranularityIds" array becomes the
                            // entity filter's values.
                            dataset.Granularity.GranularityCode = filters[i]["values"][0]["Code"].ToString().Replace("\"", "");
                            dataset.Granularity.GranularityIds = filters[i]["values"][0]["GranularityIds"].Values<string>().ToList();
                            break;
                        case "TimeResolution":
                            // All values are kept, but only TimeResolution[0] is read later.
                            dataset.TimeResolution = filters[i]["values"].Values<string>().ToList();
                            break;
                        case "ComparisonPeriod":
                            dataset.ComparisonPeriod = filters[i]["values"].Values<string>().ToList();
                            break;
                        case "StartDateTime":
                            // Each "T" becomes a space and each "Z" is removed, so an ISO text
                            // like yyyy-MM-ddTHH:mm:ssZ reaches Convert.ToDateTime as "yyyy-MM-dd
                            // HH:mm:ss". Its clock time is therefore parsed as written, with no
                            // UTC-to-local shift. The five cases below treat their values the same
                            // way.
                            dataset.StartDateTime = filters[i]["values"][0].ToString().Replace("\"", "").Replace("T", " ").Replace("Z", "");
                            break;
                        case "EndDateTime":
                            dataset.EndDateTime = filters[i]["values"][0].ToString().Replace("\"", "").Replace("T", " ").Replace("Z", "");
                            break;
                        case "EventStartDateTime":
                            dataset.EventStartDateTime = filters[i]["values"][0].ToString().Replace("\"", "").Replace("T", " ").Replace("Z", "");
                            break;
                        case "EventEndDateTime":
                            dataset.EventEndDateTime = filters[i]["values"][0].ToString().Replace("\"", "").Replace("T", " ").Replace("Z", "");
                            break;
                        case "EventEvaluationStartDateTime":
                            dataset.EventEvaluationStartDateTime = filters[i]["values"][0].ToString().Replace("\"", "").Replace("T", " ").Replace("Z", "");
                            break;
                        case "EventEvaluationEndDateTime":
                            dataset.EventEvaluationEndDateTime = filters[i]["values"][0].ToString().Replace("\"", "").Replace("T", " ").Replace("Z", "");
                            break;
                        default:
                            break;
                    }
                }

                // Date Preparation
                DateTime currentStartDateTime = Convert.ToDateTime((dataset.StartDateTime.IsNullOrEmpty() ? DateTime.Today.AddDays(-1).ToString() : dataset.StartDateTime));
                // By default the current period runs from the start of yesterday to today minus 1
                // ms. The default passes through DateTime.ToString(), whose general format keeps
                // whole seconds only, so the end parses back as 23:59:59 on yesterday.
                DateTime currentEndDateTime = Convert.ToDateTime((dataset.EndDateTime.IsNullOrEmpty() ? DateTime.Today.AddMilliseconds(-1).ToString() : dataset.EndDateTime));
                // The previous period is shifted back by the number of calendar days the current
                // period covers, counting both ends. For a start on the 10th at 00:00 and an end
                // on the 16th at 23:59:59, the span is (16 - 10) + 1 = 7 days, giving the 3rd
                // 00:00 to the 9th 23:59:59.
                DateTime previousStartDateTime = currentStartDateTime.AddDays(-((currentEndDateTime.Date - currentStartDateTime.Date).Days + 1));
                DateTime previousEndDateTime = currentEndDateTime.AddDays(-((currentEndDateTime.Date - currentStartDateTime.Date).Days + 1));
                // The same period one calendar year earlier. AddYears maps 29 February to 28
                // February.
                DateTime precedingStartDateTime = currentStartDateTime.AddYears(-1);
                DateTime precedingEndDateTime = currentEndDateTime.AddYears(-1);

                // BeforeAndAfter Data Preparation
                DateTime evaluationStartDate = Convert.ToDateTime((dataset.EventEvaluationStartDateTime.IsNullOrEmpty() ? DateTime.Today.AddDays(-9).ToString() : dataset.EventEvaluationStartDateTime));
                DateTime evaluationStartDateTime = evaluationStartDate.AddDays(-5);
                // The first window ends 1 ms before the evaluation start's day. With the defaults
                // it covers T-14 00:00 to T-10 23:59:59.999.
                DateTime beforeEvaluationStartDateTime = Convert.ToDateTime((dataset.EventEvaluationStartDateTime.IsNullOrEmpty() ? DateTime.Today.AddDays(-9).ToString() : dataset.EventEvaluationStartDateTime)).Date;
                DateTime beforeEvaluationEndDateTime = beforeEvaluationStartDateTime.AddMilliseconds(-1);
                // eventStartDateTime is read from the evaluation start, not from the event start.
                // So the "Before Event" window runs from the evaluation start to 1 ms before the
                // event start's day, which with the defaults is T-9 00:00 to T-7 23:59:59.999.
                DateTime eventStartDateTime = Convert.ToDateTime((dataset.EventEvaluationStartDateTime.IsNullOrEmpty() ? DateTime.Today.AddDays(-9).ToString() : dataset.EventEvaluationStartDateTime));
                DateTime beforeEventStartDateTime = Convert.ToDateTime((dataset.EventStartDateTime.IsNullOrEmpty() ? DateTime.Today.AddDays(-6).ToString() : dataset.EventStartDateTime)).Date;
                DateTime beforeEventEndDateTime = beforeEventStartDateTime.AddMilliseconds(-1);
                // The "During Event" window runs from event start to event end. With the defaults
                // that is T-6 00:00 to T-4 23:59:59, since the default end loses its milliseconds
                // through ToString().
                DateTime duringEventStartDateTime = Convert.ToDateTime((dataset.EventStartDateTime.IsNullOrEmpty() ? DateTime.Today.AddDays(-6).ToString() : dataset.EventStartDateTime));
                DateTime duringEventEndDateTime = Convert.ToDateTime((dataset.EventEndDateTime.IsNullOrEmpty() ? DateTime.Today.AddDays(-3).AddMilliseconds(-1).ToString() : dataset.EventEndDateTime));
                // The "After Event" window starts at midnight of the day after the event end, T-3
                // 00:00 by default, and ends at the evaluation end, T-1 23:59:59.
                DateTime afterEventStartDateTime = Convert.ToDateTime((dataset.EventEndDateTime.IsNullOrEmpty() ? DateTime.Today.AddDays(-3).AddMilliseconds(-1).ToString() : dataset.EventEndDateTime)).AddDays(1).Date;
                DateTime afterEventEndDateTime = Convert.ToDateTime((dataset.EventEvaluationEndDateTime.IsNullOrEmpty() ? DateTime.Today.AddMilliseconds(-1).ToString() : dataset.EventEvaluationEndDateTime));
                // The last window runs from midnight after the evaluation end to five days past
                // it. With the defaults that is T 00:00 to T+4 23:59:59.
                DateTime evaluationEndDate = Convert.ToDateTime((dataset.EventEvaluationEndDateTime.IsNullOrEmpty() ? DateTime.Today.AddMilliseconds(-1).ToString() : dataset.EventEvaluationEndDateTime)).AddDays(1).Date;
                DateTime evaluationEndDateTime = Convert.ToDateTime((dataset.EventEvaluationEndDateTime.IsNullOrEmpty() ? DateTime.Today.AddMilliseconds(-1).ToString() : dataset.EventEvaluationEndDateTime)).AddDays(5);
                
                // Initialization

                string cubeSchema = "";
                // These lists are filled by the switches below and then handed to GetDatasetData
                // as filters, measures, dimensions and date-range filters.
                List<object> filterListForJObject = new List<object>();
                List<string> bodyMeasures = new List<string>();
                List<string> bodyDimensions = new List<string>();
                List<object> bodyTimeFilters = new List<object>();
                List<object> bodyTimeFiltersForBeforeAndAfterGraph = new List<object>();

                // Each list holds cube members to drop from bodyDimensions for one of the queries.
                // The pivot drops the time dimensions, the default graph drops the entity
                // dimensions, and the entity graph drops the member-level name under a group
                // granularity.
                List<string> removeListForPivot = new List<string>();
                List<string> removeListForTimeSeriesGraph = new List<string>();
                List<string> removeListForEntityGraph = new List<string>();

                // Every cube member below is named as "<cubeSchema>.<Column>". Granularity codes 7
                // and 11 may rewrite cubeSchema, so that switch must run before any measure or
                // filter is built.
                cubeSchema = dataset.DatasetCode;

                // entityColumn becomes the dynamic expression projected as Time.
                // entityColumnWithAlias becomes the column projected as Sorting. entityName is the
                // column the Entity dashboard projects as Series.
                string entityColumn = "";
                string entityColumnWithAlias = "";
                string entityName = "";

                // This list is the entity column list of the pivot projections. An item like
                // "BranchName as SiteName" renames that column in the dynamic Select.
                List<string> entityListForTimeSeriesGraph = new List<string>();

                List<string> seriesListForEntityGraph = new List<string>();
                // The current period's label always comes first. Later labels are added in the
                // same order as their ranges in timeFrameForTimeSeriesGraph, so the labels and
                // ranges passed to GetDatasetData line up by position.
                seriesListForEntityGraph.Add("Current Period (" + currentStartDateTime.ToString("dd/MM/yyyy") + " - " + currentEndDateTime.ToString("dd/MM/yyyy") + ")");

                List<List<string>> timeFrameForTimeSeriesGraph = new List<List<string>>();
                List<List<string>> timeFrameForTotalChangeGraph = new List<List<string>>();

                // Projections and Dimensions
                switch (dataset.Granularity.GranularityCode)
                {
                    // Granularity code 2 filters by BranchId and groups by BranchName; code 3 does
                    // the same for areas. Codes 7 and 11 switch to group cubes and group by both
                    // the member and group names. Any other code adds no entity filter or
                    // dimension.
                    case "2":
                        filterListForJObject.Add(new { member = cubeSchema + ".BranchId", @operator = "equals", values = dataset.Granularity.GranularityIds });
                        bodyDimensions.Add(cubeSchema + ".BranchName");

                        entityName = "BranchName";
                        entityListForTimeSeriesGraph.Add("BranchName as SiteName");
                        break;
                    case "3":
                        filterListForJObject.Add(new { member = cubeSchema + ".AreaId", @operator = "equals", values = dataset.Granularity.GranularityIds });
                        bodyDimensions.Add(cubeSchema + ".AreaName");

                        entityName = "AreaName";
                        entityListForTimeSeriesGraph.Add("AreaName");
                        break;
                    case "7":
                        // Replaces every case-sensitive "site" in the dataset code, so "a_site_b"
                        // becomes "a_sitegroup_b". All later members, including measures and the
                        // common filters, use the rewritten name.
                        cubeSchema = cubeSchema.Replace("site", "sitegroup");
                        filterListForJObject.Add(new { member = cubeSchema + ".SiteGroupId", @operator = "equals", values = dataset.Granularity.GranularityIds });
                        bodyDimensions.Add(cubeSchema + ".BranchName");
                        bodyDimensions.Add(cubeSchema + ".SiteGroupName");
                        
                        entityName = "SiteGroupName";
                        entityListForTimeSeriesGraph.Add("BranchName as SiteName");
                        entityListForTimeSeriesGraph.Add("SiteGroupName");

                        // The entity graph then groups by site group only, while the pivot keeps
                        // both the branch and group names.
                        removeListForEntityGraph.Add(cubeSchema + ".BranchName");
                        break;
                    case "11":
                        // Same as code 7, applied to "area": every "area" in the name becomes
                        // "areagroup".
                        cubeSchema = cubeSchema.Replace("area", "areagroup");
                        filterListForJObject.Add(new { member = cubeSchema + ".AreaGroupId", @operator = "equals", values = dataset.Granularity.GranularityIds });
                        bodyDimensions.Add(cubeSchema + ".AreaName");
                        bodyDimensions.Add(cubeSchema + ".AreaGroupName");
                        
                        entityName = "AreaGroupName";
                        entityListForTimeSeriesGraph.Add("AreaName");
                        entityListForTimeSeriesGraph.Add("AreaGroupName");

                        removeListForEntityGraph.Add(cubeSchema + ".AreaName");
                        break;
                    default:
                        break;
                }

                // "BeforeAndAfter" builds fixed event windows. Any other value, including "Entity"
                // and null, builds the current period, an optional time dimension and, only when
                // Dashboard is null, the comparison periods.
                switch (dataset.Dashboard)
                {
                    case "BeforeAndAfter":
                        // The five ranges are added in the same order as the pivot's series labels
                        // further down: Before Evaluation, Before Event, During Event, After
                        // Event, After Evaluation.
                        timeFrameForTimeSeriesGraph.Add(new List<string>(){evaluationStartDateTime.ToString("yyyy-MM-dd HH:mm:ss.fff"),
                            beforeEvaluationEndDateTime.ToString("yyyy-MM-dd HH:mm:ss.fff")});
                        timeFrameForTimeSeriesGraph.Add(new List<string>(){eventStartDateTime.ToString("yyyy-MM-dd HH:mm:ss.fff"),
                            beforeEventEndDateTime.ToString("yyyy-MM-dd HH:mm:ss.fff")});
                        timeFrameForTimeSeriesGraph.Add(new List<string>(){duringEventStartDateTime.ToString("yyyy-MM-dd HH:mm:ss.fff"),
                            duringEventEndDateTime.ToString("yyyy-MM-dd HH:mm:ss.fff")});
                        timeFrameForTimeSeriesGraph.Add(new List<string>(){afterEventStartDateTime.ToString("yyyy-MM-dd HH:mm:ss.fff"),
                            afterEventEndDateTime.ToString("yyyy-MM-dd HH:mm:ss.fff")});
                        timeFrameForTimeSeriesGraph.Add(new List<string>(){evaluationEndDate.ToString("yyyy-MM-dd HH:mm:ss.fff"),
                            evaluationEndDateTime.ToString("yyyy-MM-dd HH:mm:ss.fff")});

                        // A single range covering all five windows, which the graph query uses
                        // instead of the five separate ranges.
                        timeFrameForTotalChangeGraph.Add(new List<string>(){evaluationStartDateTime.ToString("yyyy-MM-dd HH:mm:ss.fff"),
                            evaluationEndDateTime.ToString("yyyy-MM-dd HH:mm:ss.fff")});

                        bodyTimeFiltersForBeforeAndAfterGraph = new List<object>(){
                            new { dimension = cubeSchema + ".Time", compareDateRange = timeFrameForTotalChangeGraph }
                        };

                        // Measures are the filtered metric names prefixed with the cube name, for
                        // example "cube.Visits".
                        bodyMeasures = dataset.Metric.Select(s => cubeSchema + "." + s).ToList();
                        break;

                    default:
                        // ToList copies the entity dimensions before any time dimension is added.
                        // Later additions to bodyDimensions therefore stay in the graph query, so
                        // the default graph groups by time and series only.
                        removeListForTimeSeriesGraph = bodyDimensions.ToList();
                        
                        // Only the first resolution code is used: 1 hour-minute, 2 date, 3 week, 4
                        // month, 5 quarter. The time column is added to the query dimensions and
                        // to the pivot's removal list, so the pivot aggregates over time.
                        if (!dataset.TimeResolution.IsNullOrEmpty())
                        {
                            switch (dataset.TimeResolution[0])
                            {
                                case "1":
                                    // The label column also serves as the sort key.
                                    entityColumn = "HourMinute";
                                    bodyDimensions.Add(cubeSchema + "." + entityColumn);
                                    removeListForPivot.Add(cubeSchema + "." + entityColumn);

                                    entityColumnWithAlias = "HourMinute";
                                    break;
                                case "2":
                                    // The date text is the label, and the separate sequence column
                                    // is added so rows sort chronologically rather than
                                    // alphabetically.
                                    entityColumn = "DateString";
                                    bodyDimensions.Add(cubeSchema + "." + entityColumn);
                                    removeListForPivot.Add(cubeSchema + "." + entityColumn);

                                    entityColumnWithAlias = "DateStringSequence";
                                    bodyDimensions.Add(cubeSchema + "." + entityColumnWithAlias);
                                    removeListForPivot.Add(cubeSchema + "." + entityColumnWithAlias);
                                    break;
                                case "3":
                                    entityColumn = "WeekNumber";
                                    bodyDimensions.Add(cubeSchema + "." + entityColumn);
                                    removeListForPivot.Add(cubeSchema + "." + entityColumn);

                                    // The cube dimension stays WeekNumber, but the Time projection
                                    // becomes a dynamic LINQ string concatenation. A week number
                                    // of 5 is shown as "Week 5", and sorting still uses the raw
                                    // WeekNumber.
                                    entityColumn = "\"Week \"& " + entityColumn;
                                    entityColumnWithAlias = "WeekNumber";
                                    break;
                                case "4":
                                    // Month names are labels only; ShortMonthNameSequence is
                                    // fetched so the rows sort in calendar order.
                                    entityColumn = "ShortMonthName";
                                    bodyDimensions.Add(cubeSchema + "." + entityColumn);
                                    removeListForPivot.Add(cubeSchema + "." + entityColumn);

                                    entityColumnWithAlias = "ShortMonthNameSequence";
                                    bodyDimensions.Add(cubeSchema + "." + entityColumnWithAlias);
                                    removeListForPivot.Add(cubeSchema + "." + entityColumnWithAlias);
                                    break;
                                case "5":
                                    entityColumn = "QuarterNumber";
                                    bodyDimensions.Add(cubeSchema + "." + entityColumn);
                                    removeListForPivot.Add(cubeSchema + "." + entityColumn);

                                    // Same pattern as weeks: quarter 2 is shown as "Quarter 2" and
                                    // sorted by QuarterNumber.
                                    entityColumn = "\"Quarter \"& " + entityColumn;
                                    entityColumnWithAlias = "QuarterNumber";
                                    break;
                                default:
                                    break;
                            }
                        }

                        // The current period's range is always the first compare range, matching
                        // the first series label.
                        timeFrameForTimeSeriesGraph.Add(new List<string>(){currentStartDateTime.ToString("yyyy-MM-dd HH:mm:ss.fff"),
                            currentEndDateTime.ToString("yyyy-MM-dd HH:mm:ss.fff")});

                        bodyMeasures = dataset.Metric.Select(s => cubeSchema + "." + s).ToList();

                        // Comparison periods are added only when no Dashboard filter was sent, so
                        // the "Entity" dashboard shows the current period alone.
                        if (dataset.Dashboard == null)
                        {
                            // Codes are processed in request order: "1" adds the preceding period
                            // and "2" adds the same period a year earlier. A repeated code adds
                            // its series and range again, and other codes are ignored.
                            for (int i = 0; i < dataset.ComparisonPeriod.Count(); i++)
                            {
                                switch (dataset.ComparisonPeriod[i])
                                {
                                    case "1":
                                        seriesListForEntityGraph.Add("Preceding Period (" + previousStartDateTime.ToString("dd/MM/yyyy")
                                        + " - " + previousEndDateTime.ToString("dd/MM/yyyy") + ")");
                                        timeFrameForTimeSeriesGraph.Add(new List<string>(){previousStartDateTime.ToString("yyyy-MM-dd HH:mm:ss.fff"),
                                            previousEndDateTime.ToString("yyyy-MM-dd HH:mm:ss.fff")});
                                        break;
                                    case "2":
                                        // The label dates equal precedingStartDateTime and
                                        // precedingEndDateTime, both being one year before the
                                        // current period.
                                        seriesListForEntityGraph.Add("Preceding Year (" + currentStartDateTime.AddYears(-1).ToString("dd/MM/yyyy")
                                            + " - " + currentEndDateTime.AddYears(-1).ToString("dd/MM/yyyy") + ")");
                                        timeFrameForTimeSeriesGraph.Add(new List<string>(){precedingStartDateTime.ToString("yyyy-MM-dd HH:mm:ss.fff"),
                                            precedingEndDateTime.ToString("yyyy-MM-dd HH:mm:ss.fff")});
                                        break;
                                    default:
                                        break;
                                }
                            }
                        }
               
                        break;
                }

                // Filter Preparation 
                filterListForJObject.Add(new { member = cubeSchema + ".IsOperating", @operator = "equals", values = new List<string>(){ "1" } });
                filterListForJObject.Add(new { member = cubeSchema + ".CompanyId", @operator = "equals", values = new List<string>(){ dataset.CompanyId } });

                // The date filter holds every collected range. For BeforeAndAfter these are the
                // five event windows, which the pivot query uses.
                bodyTimeFilters = new List<object>(){
                    new { dimension = cubeSchema + ".Time", compareDateRange = timeFrameForTimeSeriesGraph }
                };

                // Temporarily Holder 
                List<DataManagerAPI.ViewModels.DatasetData> datasetDataForPivot = new List<DataManagerAPI.ViewModels.DatasetData>();
                List<DataManagerAPI.ViewModels.DatasetData> datasetData = new List<DataManagerAPI.ViewModels.DatasetData>();

                List<string> dimensionListForTimeSeriesGraph = new List<string>();
                List<string> dimensionListForPivotTable = new List<string>();

                // Metric names without the cube prefix, comma-joined for the dynamic projections;
                // ["Visits", "Sales"] gives "Visits,Sales".
                string bodyMeasuresForTimeSeriesGraph = string.Join(",", dataset.Metric);

                IQueryable dataForTimeSeriesGraph;
                IQueryable dataForPivotTable;

                switch (dataset.Dashboard)
                {
                    // The before-and-after graph ignores TimeResolution and always uses day labels
                    // sorted by their sequence column.
                    case "BeforeAndAfter":
                        // BeforeAndAfterGraph
                        entityColumn = "DayShortMonthName";
                        // These two day dimensions are the only ones sent to the graph query, so
                        // it returns one row per day across the whole evaluation range.
                        dimensionListForTimeSeriesGraph.Add(cubeSchema + "." + entityColumn);

                        entityColumnWithAlias = "DayShortMonthNameSequence";
                        dimensionListForTimeSeriesGraph.Add(cubeSchema + "." + entityColumnWithAlias);

                        // The graph query pairs one empty series label with the single overall
                        // range. The pivot query that follows sends no dimensions, so each of the
                        // five windows yields totals under its label.
                        datasetData = GetDatasetData(encryptedAToken, true, cubeSchema, dimensionListForTimeSeriesGraph, bodyMeasures, filterListForJObject, bodyTimeFiltersForBeforeAndAfterGraph, new List<string>(){ "" });

                        // BeforeAndAfterPivotTable
                        datasetDataForPivot = GetDatasetData(encryptedAToken, true, cubeSchema, new List<string>(), bodyMeasures, filterListForJObject, bodyTimeFilters, 
                            new List<string>(){ "Before Evaluation", 
                                "Before Event", 
                                "During Event",
                                "After Event", 
                                "After Evaluation"});


                        // For each metric this builds one pivot row holding the Before, During and
                        // After Event totals and two percentage changes. Each value is read from
                        // the first row with the matching Series by selecting the metric's
                        // property dynamically.
                        List<DataManagerAPI.ViewModels.BeforeAndAfterPivot> beforeAndAfterDatasetList = new List<DataManagerAPI.ViewModels.BeforeAndAfterPivot>();
                        
                        // Percentage Computation
                        foreach (string measure in dataset.Metric)
                        {
                            DataManagerAPI.ViewModels.BeforeAndAfterPivot beforeAndAfterDataset = new DataManagerAPI.ViewModels.BeforeAndAfterPivot();
                            beforeAndAfterDataset.Series = measure;
                            beforeAndAfterDataset.BeforeEvent = datasetDataForPivot.Where(w => w.Series.Equals("Before Event")).AsQueryable().Select(measure ?? "").FirstOrDefault();
                            beforeAndAfterDataset.DuringEvent = datasetDataForPivot.Where(w => w.Series.Equals("During Event")).AsQueryable().Select(measure ?? "").FirstOrDefault();
                            beforeAndAfterDataset.AfterEvent = datasetDataForPivot.Where(w => w.Series.Equals("After Event")).AsQueryable().Select(measure ?? "").FirstOrDefault();

                            // The percentage change from Before Event to During Event is (During -
                            // Before) / Before * 100, set to 0 when Before is 0 to avoid dividing
                            // by zero. Before 200 and During 250 give 50 / 200 * 100 = 25.
                            beforeAndAfterDataset.DuringVsBeforeEventData = ((double)datasetDataForPivot.Where(w => w.Series.Equals("Before Event")).AsQueryable().Select(measure ?? "").FirstOrDefault() == 0 ?
                               0 : (((double)(datasetDataForPivot.Where(w => w.Series.Equals("During Event")).AsQueryable().Select(measure ?? "").FirstOrDefault() -
                               datasetDataForPivot.Where(w => w.Series.Equals("Before Event")).AsQueryable().Select(measure ?? "").FirstOrDefault())
                               / datasetDataForPivot.Where(w => w.Series.Equals("Before Event")).AsQueryable().Select(measure ?? "").FirstOrDefault()) * 100));

                            // The same formula from During Event to After Event: During 250 and
                            // After 200 give -50 / 250 * 100 = -20, and a During value of 0 gives
                            // 0.
                            beforeAndAfterDataset.AfterVsDuringEventData = ((double)datasetDataForPivot.Where(w => w.Series.Equals("During Event")).AsQueryable().Select(measure ?? "").FirstOrDefault() == 0 ?
                               0 : (((double)(datasetDataForPivot.Where(w => w.Series.Equals("After Event")).AsQueryable().Select(measure ?? "").FirstOrDefault() -
                               datasetDataForPivot.Where(w => w.Series.Equals("During Event")).AsQueryable().Select(measure ?? "").FirstOrDefault())
                               / datasetDataForPivot.Where(w => w.Series.Equals("During Event")).AsQueryable().Select(measure ?? "").FirstOrDefault()) * 100));

                            beforeAndAfterDatasetList.Add(beforeAndAfterDataset);
                        }


                        // Projections
                        dataForTimeSeriesGraph = datasetData.AsQueryable()
                            .Select("new (Series, " + entityColumn + " as Time, " + bodyMeasuresForTimeSeriesGraph + ", " + entityColumnWithAlias + " as Sorting)")
                            .OrderBy("Sorting");

                        // The graph rows are projected to Series, a Time label, the metrics and
                        // Sorting, then ordered by Sorting. The pivot is the per-metric list built
                        // above.
                        dataForPivotTable = beforeAndAfterDatasetList.AsQueryable();
                        break;
                    case "Entity":
                        // The graph keeps all dimensions except the member-level name under codes
                        // 7 and 11. It groups by entity or group plus the time columns.
                        dimensionListForTimeSeriesGraph = bodyDimensions.Where(w => !removeListForEntityGraph.Any(a => w.Equals(a))).ToList();
                        datasetData = GetDatasetData(encryptedAToken, true, cubeSchema, dimensionListForTimeSeriesGraph, bodyMeasures, filterListForJObject, bodyTimeFilters, seriesListForEntityGraph);

                        // The pivot drops the time dimensions, giving one total per entity for
                        // each period.
                        dimensionListForPivotTable = bodyDimensions.Where(w => !removeListForPivot.Any(a => w.Equals(a))).ToList();
                        datasetDataForPivot = GetDatasetData(encryptedAToken, true, cubeSchema, dimensionListForPivotTable, bodyMeasures, filterListForJObject, bodyTimeFilters, seriesListForEntityGraph);

                        // Projections
                        dataForTimeSeriesGraph = datasetData.AsQueryable()
                            .Select("new (" + entityName + " as Series, " + entityColumn + " as Time, " + bodyMeasuresForTimeSeriesGraph + ", " + entityColumnWithAlias + " as Sorting)")
                            .OrderBy("Sorting");

                        // The graph projection above uses entityName as Series, so each entity
                        // becomes its own line. Here every pivot row is labelled "Total" and
                        // carries the entity columns and metric values.
                        dataForPivotTable = datasetDataForPivot.AsQueryable()
                            .Select("new (\"Total\" as Series, " + string.Join(",", entityListForTimeSeriesGraph) + ", " + bodyMeasuresForTimeSeriesGraph + ")");
                        break;
                    default:
                        // Entity dimensions are excluded, so the graph returns one row per time
                        // bucket for each period series.
                        dimensionListForTimeSeriesGraph = bodyDimensions.Where(w => !removeListForTimeSeriesGraph.Any(a => w.Equals(a))).ToList();
                        datasetData = GetDatasetData(encryptedAToken, true, cubeSchema, dimensionListForTimeSeriesGraph, bodyMeasures, filterListForJObject, bodyTimeFilters, seriesListForEntityGraph);

                        dimensionListForPivotTable = bodyDimensions.Where(w => !removeListForPivot.Any(a => w.Equals(a))).ToList();
                        // The pivot keeps the entity dimensions and drops the time ones, so it
                        // returns one row per entity for each period series.
                        datasetDataForPivot = GetDatasetData(encryptedAToken, true, cubeSchema, dimensionListForPivotTable, bodyMeasures, filterListForJObject, bodyTimeFilters, seriesListForEntityGraph);

                        // Projections
                        dataForTimeSeriesGraph = datasetData.AsQueryable()
                            .Select("new (Series, " + entityColumn + " as Time, " + bodyMeasuresForTimeSeriesGraph + ", " + entityColumnWithAlias + " as Sorting)")
                            .OrderBy("Sorting");

                        // Pivot rows keep the period as Series, followed by the entity columns and
                        // metric values.
                        dataForPivotTable = datasetDataForPivot.AsQueryable()
                            .Select("new (Series, " + string.Join(",", entityListForTimeSeriesGraph) + ", " + bodyMeasuresForTimeSeriesGraph + ")");
                        break;
                }

                // Both values are queryables over in-memory lists. Their rows are produced only
                // when the result is enumerated, for example during serialization, which happens
                // after this method's try block has returned.
                object result = new
                {
                    dataForTimeSeriesGraph,
                    dataForPivotTable
                };

                apiResponse.Status = 200;
                apiResponse.Message = "OK";
                apiResponse.Data = result;
            }
            catch (Exception ex)
            {
                // ex.Message goes to Error, and the text from Utility.ProcessExceptionDetails goes
                // to Message.
                apiResponse.Status = 500;
                apiResponse.Error = ex.Message;
                apiResponse.Message = Helpers.Utility.ProcessExceptionDetails(ex);
            }
            // Reached on both paths; the method itself never throws, and the caller reads Status
            // to tell success from failure.
            return apiResponse;
        }
    }
}
