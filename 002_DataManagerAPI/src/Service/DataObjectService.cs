/*
 * Builds metric time series and OData view results for areas and branches. GetFromDataObject is
 * the main path: it loads operating hours once from the first request, then for each request pulls
 * rows from Pinot through the process manager or counts health-check records, filters them by
 * operating time, and buckets and aggregates them by interval. Thresholds and operating hours can
 * be returned as configuration alongside the data. GetFromDatabaseView takes a separate path: it
 * obtains a JWT from this server's own account endpoint and queries the OData interface with a
 * query string built here. The three helper services are created once per instance and share one
 * database context.
 */
using DataManagerAPI.Databases.RetailCamControlPanel;
using DataManagerAPI.EnumItem;
using DataManagerAPI.Helpers;
using DataManagerAPI.ViewModels;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Dynamic;
using System.Globalization;
using System.Linq;

namespace DataManagerAPI.Service
{
    /// <summary>
    /// Holds no per-request state beyond its three services, so each public call depends only on
    /// its arguments and the database.
    /// </summary>
    public class DataObjectService
    {
        /// <summary>
        /// Database reads for areas, branches, operating hours and counter health checks; the same
        /// instance is also passed to thresholdService.
        /// </summary>
        private readonly QueryDataService queryDataService;
        private readonly ThresholdService thresholdService;
        /// <summary>
        /// Runs the Pinot queries used by pullListFromPinot.
        /// </summary>
        private readonly ProcessManagerService processManagerService;

        /// <summary>
        /// This is a constructor of DataObjectService.
        /// Purpose: When DataObjectService is inited, it will inject the databaseContext into queryDataService and thresholdService.
        /// </summary>
        /// <returns>
        /// NULL
        /// </returns>
        public DataObjectService(RetailCamControlPanelContext retailCamControlPanelContext)
        {
            queryDataService = new QueryDataService(retailCamControlPanelContext);
            // Threshold lookups reuse the same query service, so they read through the same
            // context as the rest of this class.
            thresholdService = new ThresholdService(retailCamControlPanelContext, queryDataService);
            processManagerService = new ProcessManagerService();
        }

        /// <summary>
        /// The core function of Data Manager API, pull the data from different sources:
        /// 1. Pinot
        /// 2. SQL Server
        /// </summary>
        /// <param name="dataToObtains">
        /// dataToObtains: 
        /// 1. type: which level the data is retrieved for. 
        /// 2. typeIds: the ids of the areas or branches to include. 
        /// 3. dataInterval: data has to be sumd according to what interval 
        /// 4. sumMode: use what way to sum.
        /// </param>
        /// <returns>
        /// The list of data object
        /// </returns>
        public DataRetrieverOutputVM GetFromDataObject(List<DataRetrieverInputVM> dataToObtains, bool getConfig)
        {
            DataRetrieverOutputVM output = new DataRetrieverOutputVM();
            // Operating hours are loaded once, using only the first request's level and ids. Every
            // later request is filtered against this list, so data for ids or levels outside the
            // first request finds no matching hours.
            List<OperatingHourVM> operatingHours = getFormatedOperatinghours(dataToObtains.First());
            Dictionary<string, List<DataObjectVM>> dataSet = new Dictionary<string, List<DataObjectVM>>();
            // Each request goes through three steps in order: pull, time filter, then interval
            // grouping. Grouping must come last so the time filter sees raw timestamps.
            // Dictionary.Add throws if two requests share a MetricCode.
            dataToObtains.ForEach(x =>
            {
                // pullData takes the request by reference and sets DataInterval to None for every
                // metric code it handles. The grouping step then keeps each row's timestamp
                // unchanged. An unknown metric code yields an empty list.
                dataSet.Add(x.MetricCode, pullData(ref x));
                dataSet[x.MetricCode] = filterTimeMode(x, operatingHours, dataSet[x.MetricCode]);
                dataSet[x.MetricCode] = groupingAggregationLevel(x, dataSet[x.MetricCode]);
            });
            output.Data = dataSet;
            if (getConfig)
            {
                // The already loaded operating hours are passed in so getconfiguration does not
                // query them again.
                output.Configuration = getconfiguration(dataToObtains, operatingHours);
            }
            return output;
        }

        public List<IDatabaseView> GetFromDatabaseView(DataInputVM dataToObtain)
        {
            var requestGetToken = new RestRequest(Method.GET);
            // The JWT returned by this call is sent as the Bearer header of the OData request
            // below. The response body is deserialized without checking the status code.
            var clientGetToken = new RestClient($"{Utility.GetThisServerDataManagerHostAddress("Data_Manager_API_Server_Local")}/Account/AuthorizeUser?internalToken=INTERNAL_TOKEN_PLACEHOLDER");
            IRestResponse response = clientGetToken.Execute(requestGetToken);
            JwtTokenVM jwtResult = JsonConvert.DeserializeObject<JwtTokenVM>(response.Content);

            IEnumerable<IDatabaseView> output = new List<IDatabaseView>();
            
            // The base OData address is followed by the view name and query options built by
            // getOdataQueryString.
            string odataResultUrl = Utility.ThisDataManagerOdataInterface + "/"; 

            odataResultUrl += getOdataQueryString(dataToObtain);
            
            var request = new RestRequest(Method.GET);
            var client = new RestClient(odataResultUrl);
            client.Timeout = -1;
            request.AddHeader("Authorization", $"Bearer {jwtResult.jwtToken}");
            IRestResponse odataResult = client.Execute(request);
            // When the status is anything other than OK, the empty list created above is returned.
            if (odataResult.StatusCode == System.Net.HttpStatusCode.OK)
            {
                odataResponse resultMap = JsonConvert.DeserializeObject<odataResponse>(odataResult.Content);
                // Levels other than Area and Branch leave the output empty even when the request
                // succeeds.
                switch (dataToObtain.Type)
                {
                    case DataRetrievalLevel.Area:
                        output = resultMap.value.ParseTo<List<AreaDatabaseView>>();
                        break;
                    case DataRetrievalLevel.Branch:
                        output = resultMap.value.ParseTo<List<BranchDatabaseView>>();
                        break;
                    default:
                        break;
                }
            }
            return output.ToList();
        }
        
        /// <summary>
        /// Collects operating hours and metric thresholds for all requests. The company id comes
        /// only from the first request, so every threshold lookup uses that one company.
        /// </summary>
        public ConfigurationVM getconfiguration(List<DataRetrieverInputVM> dataToObtains, List<OperatingHourVM> operatingHours = null)
        {
            ConfigurationVM config = new ConfigurationVM();
            // A null or empty list counts as not supplied, and the hours are reloaded from the
            // first request.
            if (operatingHours.IsNullOrEmpty())
            {
                config.OperatingHours = getFormatedOperatinghours(dataToObtains.First());
            }
            else
            {
                config.OperatingHours = operatingHours;
            }

            long companyId = getCompanyId(dataToObtains.First());

            config.ThresholdList = new List<MetricThresholdOutput>() { };
            dataToObtains.ForEach(x =>
            {
                // ThresholdCount starts empty, and Type is the numeric value of the request's
                // retrieval level.
                MetricThresholdInput input = new MetricThresholdInput()
                {
                    ServerGuid = Utility.GetServerGuid().ParseTo<Guid>(),
                    CompanyId = companyId,
                    Type = (int)x.Type,
                    MetricCode = x.MetricCode,
                    ThresholdCount = new List<int>()
                };
                var thresholdList = thresholdService.GetMetricThreshold(input);
                // An empty threshold result adds nothing, so a metric with no thresholds is simply
                // absent from ThresholdList.
                if (thresholdList.Count() > 0)
                {
                    config.ThresholdList.AddRange(thresholdList);
                }
            });
            return config;
        }

        /// <summary>
        /// Expands branch operating-hour rows into OperatingHourVM entries keyed as "Level_Id".
        /// filterTimeMode matches rows against this key. A level other than Area or Branch returns
        /// an empty list.
        /// </summary>
        public List<OperatingHourVM> getFormatedOperatinghours(DataRetrieverInputVM dataToObtain)
        {
            List<FfbranchOperatingHours> operatingHoursTemp = new List<FfbranchOperatingHours> { };
            var operatingHourVM = new List<OperatingHourVM>();
            switch (dataToObtain.Type)
            {
                case DataRetrievalLevel.Area:
                    // Areas are grouped by BranchId, so a branch's operating hours are repeated
                    // for every requested area in that branch. Ids are compared as strings,
                    // which must match the id text in TypeIds exactly.
                    var branchareapair = queryDataService.GetFfareasWhere(w => dataToObtain.TypeIds.Contains(w.Id.ToString()) && w.IsDeleted == false).AsEnumerable().GroupBy(x => x.BranchId.ToString(), x => x.Id.ToString()).ToDictionary(g => g.Key, g => g.ToList());
                    operatingHoursTemp = queryDataService.GetFfbranchOperatingHoursWhere((w) => branchareapair.Keys.Contains(w.BranchId.ToString())).ToList();
                    // One branch row becomes one entry per requested area in that branch. For
                    // example, a branch with areas 4 and 9 and seven day rows gives fourteen
                    // entries, keyed Area_4 and Area_9.
                    operatingHourVM = operatingHoursTemp.SelectMany(s => branchareapair[s.BranchId.ToString()].Select(areaId => new OperatingHourVM

                    {
                        key = $"{DataRetrievalLevel.Area}_{areaId}",
                        StartTime = s.StartTime,
                        EndTime = s.EndTime,
                        Day = s.Day,
                        isDayOff = s.IsDayOff
                    })).ToList();
                    break;
                case DataRetrievalLevel.Branch:
                    // Branch ids are compared as text against TypeIds, as in the Area case.
                    operatingHoursTemp = queryDataService.GetFfbranchOperatingHoursWhere((w) => dataToObtain.TypeIds.Contains(w.BranchId.ToString())).ToList();
                    operatingHourVM = operatingHoursTemp.Select(s => new OperatingHourVM
                    {
                        key = $"{DataRetrievalLevel.Branch}_{s.BranchId}",
                        StartTime = s.StartTime,
                        EndTime = s.EndTime,
                        Day = s.Day,
                        isDayOff = s.IsDayOff
                    }).ToList();
                    break;
            }
            return operatingHourVM;
        }
        
        /// <summary>
        /// Chooses the source for each metric code: the Pinot codes use a view-model type whose
        /// name selects the Pinot query, and the VR codes count health-check records. After every
        /// known code the request's DataInterval is reset to None. The request is passed by
        /// reference, and the reset changes the object the caller's later steps read.
        /// </summary>
        private List<DataObjectVM> pullData(ref DataRetrieverInputVM dataToObtain)
        {

            List<DataObjectVM> returnData = new List<DataObjectVM>();
            switch (dataToObtain.MetricCode)
            {
                case "FC01":
                    returnData = pullListFromPinot<FC01VM>(dataToObtain).ConvertToDataObjectVM();
                    dataToObtain.DataInterval = AggregationLevel.None;
                    break;
                case "FC02":
                    returnData = pullListFromPinot<FC02VM>(dataToObtain).ConvertToDataObjectVM();
                    dataToObtain.DataInterval = AggregationLevel.None;
                    break;
                case "GPS01":
                    returnData = pullListFromPinot<GPS01VM>(dataToObtain).ConvertToDataObjectVM();
                    dataToObtain.DataInterval = AggregationLevel.None;
                    break;
                case "GPS02":
                    returnData = pullListFromPinot<GPS02VM>(dataToObtain).ConvertToDataObjectVM();
                    dataToObtain.DataInterval = AggregationLevel.None;
                    break;
                case "VR01":
                    returnData = pullVR01Data(dataToObtain).ConvertToDataObjectVM();
                    dataToObtain.DataInterval = AggregationLevel.None;
                    break;
                case "VR02":
                    returnData = pullVR02Data(dataToObtain).ConvertToDataObjectVM();
                    dataToObtain.DataInterval = AggregationLevel.None;
                    break;
                case "VR05":
                    returnData = pullVR05Data(dataToObtain).ConvertToDataObjectVM();
                    dataToObtain.DataInterval = AggregationLevel.None;
                    break;
                case "VR06":
                    returnData = pullVR06Data(dataToObtain).ConvertToDataObjectVM();
                    dataToObtain.DataInterval = AggregationLevel.None;
                    break;
                case "VR07":
                    returnData = pullVR07Data(dataToObtain).ConvertToDataObjectVM();
                    dataToObtain.DataInterval = AggregationLevel.None;
                    break;
                case "VR08":
                    returnData = pullVR08Data(dataToObtain).ConvertToDataObjectVM();
                    dataToObtain.DataInterval = AggregationLevel.None;
                    break;
                case "VR09":
                    returnData = pullVR09Data(dataToObtain).ConvertToDataObjectVM();
                    dataToObtain.DataInterval = AggregationLevel.None;
                    break;
                case "VR15":
                    returnData = pullVR15Data(dataToObtain).ConvertToDataObjectVM();
                    dataToObtain.DataInterval = AggregationLevel.None;
                    break;
            }
            return returnData;
        }

        /// <summary>
        /// Keeps or drops rows by comparing each row's time of day with the operating-hour entry
        /// for its own "Type_TypeId" key and weekday. The weekday is compared as the integer value
        /// of DayOfWeek.
        /// </summary>
        private List<DataObjectVM> filterTimeMode(DataRetrieverInputVM dataToObtain, List<OperatingHourVM> operatingHours, List<DataObjectVM> dataList)
        {
            switch (dataToObtain.TimeMode)
            {
                // When start is before end, a row must lie in the window at minute precision with
                // both ends included. With 09:00–17:30, 17:30 is kept and 08:45 is dropped. When
                // start is not before end, a row passes if it is at or after the start or at or
                // before the end. With 22:00–06:00, 23:15 and 05:00 both pass. A row with no entry
                // for its key and day is dropped.
                case TimeMode.Within_Operating:
                    dataList = dataList.Where(s => operatingHours.Any(a =>
                        a.key == s.Type.ToString() + "_" + s.TypeId.ToString() &&
                        a.Day == (int)s.ValueDateTime.DayOfWeek &&
                        (a.StartTime < a.EndTime ?
                        (((a.StartTime.Hour < s.ValueDateTime.Hour || (a.StartTime.Hour <= s.ValueDateTime.Hour && a.StartTime.Minute <= s.ValueDateTime.Minute)) 
                        && (a.EndTime.Hour > s.ValueDateTime.Hour || (a.EndTime.Hour >= s.ValueDateTime.Hour && a.EndTime.Minute >= s.ValueDateTime.Minute))))
                        : (((a.StartTime.Hour < s.ValueDateTime.Hour || (a.StartTime.Hour <= s.ValueDateTime.Hour && a.StartTime.Minute <= s.ValueDateTime.Minute))
                        || (a.EndTime.Hour > s.ValueDateTime.Hour || (a.EndTime.Hour >= s.ValueDateTime.Hour && a.EndTime.Minute >= s.ValueDateTime.Minute)))))
                        )).ToList();
                    break;
                // This is the exact negation of the Within_Operating test, so a row with no
                // matching entry is kept here.
                case TimeMode.Outside_Operating:
                    dataList = dataList.Where(s => !operatingHours.Any(a =>
                        a.key == s.Type.ToString() + "_" + s.TypeId.ToString() &&
                        a.Day == (int)s.ValueDateTime.DayOfWeek &&
                        (a.StartTime < a.EndTime ?
                        (((a.StartTime.Hour < s.ValueDateTime.Hour || (a.StartTime.Hour <= s.ValueDateTime.Hour && a.StartTime.Minute <= s.ValueDateTime.Minute))
                        && (a.EndTime.Hour > s.ValueDateTime.Hour || (a.EndTime.Hour >= s.ValueDateTime.Hour && a.EndTime.Minute >= s.ValueDateTime.Minute))))
                        : (((a.StartTime.Hour < s.ValueDateTime.Hour || (a.StartTime.Hour <= s.ValueDateTime.Hour && a.StartTime.Minute <= s.ValueDateTime.Minute))
                        || (a.EndTime.Hour > s.ValueDateTime.Hour || (a.EndTime.Hour >= s.ValueDateTime.Hour && a.EndTime.Minute >= s.ValueDateTime.Minute)))))
                        )).ToList();
                    break;
                // None and All_Hours return the list unchanged.
                case TimeMode.None:
                    break;
                case TimeMode.All_Hours:
                    break;
                default:
                    break;
            }
            return dataList;
        }

        /// <summary>
        /// Groups rows by level, id and the timestamp rounded to the request's interval, then folds
        /// each group into one row with checkSumMode. GroupName is taken from the group's first
        /// row. Timestamp is recomputed from the rounded time.
        /// </summary>
        private List<DataObjectVM> groupingAggregationLevel(DataRetrieverInputVM dataToObtain, List<DataObjectVM> dataList)
        {
            return dataList.GroupBy(x => new IDDateTimeVM() { Type = x.Type, ID = x.TypeId, ValueDateTime = ProcessDateTimeToIntervalDateTime(dataToObtain.DataInterval, dataToObtain.DataIntervalValue, x.ValueDateTime) }).Select(s => new DataObjectVM() { 
                ValueDateTime = s.Key.ValueDateTime,
                Timestamp = Utility.ConvertToTimestamp(s.Key.ValueDateTime),
                GroupName = s.First().GroupName,
                Type = s.Key.Type,
                TypeId = s.Key.ID,
                Value = checkSumMode(dataToObtain.SumBy, s)
            }).ToList();
        }
        
        /// <summary>
        /// Rounds a timestamp down to the start of its bucket for the interval kinds handled below.
        /// </summary>
        private DateTime ProcessDateTimeToIntervalDateTime(AggregationLevel dataInterval, int dataIntervalValue, DateTime input)
        {
            switch (dataInterval)
            {
                case AggregationLevel.Minutes:
                    // The value is truncated to a multiple of dataIntervalValue minutes since
                    // midnight. For example, 10:47 with 15 gives 647 / 15 = 43, then 43 × 15 =
                    // 645, which is 10:45. The interval value must be positive, because integer
                    // division by zero throws.
                    DateTime inputMin = input.Date.AddMinutes((input.Hour * 60 + input.Minute) / dataIntervalValue * dataIntervalValue);
                    return inputMin;
                case AggregationLevel.Hours:
                    // Drops minutes, seconds and fractions, so 10:47:30 becomes 10:00.
                    DateTime inputHour = input.Date.AddHours(input.Hour);
                    return inputHour;
                case AggregationLevel.Days:
                    DateTime inputDay = input.Date;
                    return inputDay;
                case AggregationLevel.Weeks:
                    return input;
                case AggregationLevel.Months:
                    return input.Date.AddDays(-input.Day);
                case AggregationLevel.Years:
                    return input.Date.AddDays(-input.DayOfYear);
                case AggregationLevel.None:
                default:
                    return input;
            }
        }

        /// <summary>
        /// Every group produced by GroupBy has at least one row, so First and Min/Max never see an
        /// empty sequence. None and unknown modes keep the first row's value.
        /// </summary>
        private double checkSumMode(SumMode mode, IGrouping<IDDateTimeVM, DataObjectVM> data)
        {
            switch (mode)
            {
                case SumMode.Average:
                    return data.Average(s => s.Value);
                case SumMode.Min:
                    return data.Min(s => s.Value);
                case SumMode.Max:
                    return data.Max(s => s.Value);
                case SumMode.Sum:
                    return data.Sum(s => s.Value);
                case SumMode.None:
                default:
                    return data.First().Value;
            }
        }

        /// <summary>
        /// Resolves the company through the first matching area's branch, or through the first
        /// matching branch. A level other than Area or Branch returns 0.
        /// </summary>
        private long getCompanyId(DataRetrieverInputVM dataToObtain)
        {
            long companyId = 0;
            switch (dataToObtain.Type)
            {
                case DataRetrievalLevel.Area:
                    // Deleted areas are excluded. If several ids are requested, only the first
                    // returned area decides the branch.
                    long branchid = queryDataService.GetFfareasWhere(w => dataToObtain.TypeIds.Contains(w.Id.ToString()) && w.IsDeleted == false).FirstOrDefault().BranchId;
                    companyId = queryDataService.GetFfbranchesWhere(w => branchid == w.Id).FirstOrDefault().CompanyId;
                    break;
                case DataRetrievalLevel.Branch:
                    companyId = queryDataService.GetFfbranchesWhere(w => dataToObtain.TypeIds.Contains(w.Id.ToString())).FirstOrDefault().CompanyId;
                    break;
                default:
                    break;
            }
            return companyId;
        }

        /// <summary>
        /// The model type's name is sent as the Pinot query identifier. An unsuccessful response
        /// gives an empty list instead of throwing.
        /// </summary>
        private List<T> pullListFromPinot<T>(DataRetrieverInputVM dataToObtain)
        {
            ResponseWithDataVM<object> pinotposResponse = processManagerService.PythonProcessingFromPinot(dataToObtain, typeof(T).Name);

            List<T> pinotpos = new List<T>();
            if (pinotposResponse.IsSuccessful)
            {
                pinotpos = pinotposResponse.Data.ParseTo<List<T>>();
            }
            return pinotpos;
        }

        /// <summary>
        /// Builds the "View?$filter=...&amp;$select=...&amp;$format=..." part of the OData URL. For
        /// example, Branch, interval 3 and ids 3 and 7 give "SiteDailyDataView?$filter=BranchId in
        /// (3,7)&amp;$select=ValueDateTime,...&amp;$format=application/json;odata.metadata=none".
        /// </summary>
        private string getOdataQueryString(DataInputVM dataToObtain)
        {
            string odataResultUrl = "";
            string func = "";
            string idName = "";
            string filter = "";

            // These seven columns are always selected, so the $select part is never empty.
            var selectFields = new List<string>() { "ValueDateTime", "CompanyId", "CompanyName", "CompanyCode", "BranchId", "BranchName", "BranchCode" };
             
            switch (dataToObtain.Type)
            {
                case DataRetrievalLevel.Area:
                    idName = "AreaId";
                    break;
                case DataRetrievalLevel.Branch:
                    // Interval 2 picks the hourly view and 3 the daily view. Any other value
                    // leaves the view name empty, as it is for the Area level.
                    if (dataToObtain.DataInterval == 2)
                    {
                        func = "SiteHourlyDataView";
                    }
                    else if (dataToObtain.DataInterval == 3)
                    {
                        func = "SiteDailyDataView";
                    }
                    idName = "BranchId";
                    break;
                default:
                    break;
            }

            // Only metric names made of letters, digits and underscores are added to $select;
            // other names are silently dropped.
            selectFields.AddRange(dataToObtain.Metric.Where(m => isOdataIdentifier(m)));

            if (dataToObtain.TypeIds.Count() > 0 || (dataToObtain.StartDateTime.HasValue && dataToObtain.EndDateTime.HasValue))
            {

                if (dataToObtain.TypeIds.Count() > 0)
                {
                    // Each id is parsed as a 64-bit integer, so the filter holds only numeric
                    // text. A non-numeric id throws a FormatException.
                    filter = $"{idName} in ({string.Join(",", dataToObtain.TypeIds.Select(id => Convert.ToInt64(id, CultureInfo.InvariantCulture)))})";
                }

                // The date range is applied only when both bounds are present. The start is
                // inclusive and the end exclusive, with the literal T and Z written into the
                // value.
                if (dataToObtain.StartDateTime.HasValue && dataToObtain.EndDateTime.HasValue)
                {
                    if(filter.Length > 0)
                    {
                        filter += " and ";
                    }
                    filter += $"ValueDateTime ge {dataToObtain.StartDateTime.Value.ToString("yyyy-MM-ddTHH:mm:ss.000Z")} and ValueDateTime lt {dataToObtain.EndDateTime.Value.ToString("yyyy-MM-ddTHH:mm:ss.000Z")}";
                }

            }

            odataResultUrl = $"{func}?";

            if (filter.Length > 0)
            {
                odataResultUrl += $"$filter={filter}&";
            }
            if(selectFields.Count() > 0)
            {
                odataResultUrl += $"$select={string.Join(",", selectFields)}";
            }
            
            // Trim removes a trailing "&" left by the filter when nothing follows it. The JSON
            // format option is always appended last.
            return  odataResultUrl.Trim('&') + "&$format=application/json;odata.metadata=none";
        }

        /// <summary>
        /// Accepts only non-empty names whose characters are letters, digits or underscores.
        /// </summary>
        private static bool isOdataIdentifier(string name)
        {
            return !string.IsNullOrEmpty(name) && name.All(c => char.IsLetterOrDigit(c) || c == '_');
        }

        /// <summary>
        /// Returns one VRVM whose Value is a count, with its other fields left at their defaults.
        /// This one counts checks lacking either verification tuner field, excluding audit stages
        /// 6, 7 and 8.
        /// </summary>
        private List<VRVM> pullVR01Data(DataRetrieverInputVM dataToObtain)
        {
            var item = new VRVM { };
            List<int> excludeStage = new List<int> { 6, 7, 8 };
            var counterHealthChecks = queryDataService.GetCounterHealthChecksWhere(w =>
                    (w.VerificationTunerOdooUserId.IsNullOrEmpty() || (w.VerificationTuner.IsNullOrEmpty())) && !excludeStage.Contains(w.AuditStage));

            item.Value = counterHealthChecks.Count();
            List<VRVM> ret = new List<VRVM> { item };
            return ret;
        }
        /// <summary>
        /// Counts stage 1 checks that have either verification tuner field set.
        /// </summary>
        private List<VRVM> pullVR02Data(DataRetrieverInputVM dataToObtain)
        {
            var item = new VRVM { };
            var counterHealthChecks = queryDataService.GetCounterHealthChecksWhere(w =>
                    (!w.VerificationTunerOdooUserId.IsNullOrEmpty() || (w.VerificationTuner.IsNotNullOrEmpty())) && w.AuditStage == 1);

            item.Value = counterHealthChecks.Count();
            List<VRVM> ret = new List<VRVM> { item };
            return ret;
        }
        /// <summary>
        /// Same tuner condition as VR02, but for audit stage 5.
        /// </summary>
        private List<VRVM> pullVR05Data(DataRetrieverInputVM dataToObtain)
        {
            var item = new VRVM { };
            var counterHealthChecks = queryDataService.GetCounterHealthChecksWhere(w =>
                    (!w.VerificationTunerOdooUserId.IsNullOrEmpty() || (w.VerificationTuner.IsNotNullOrEmpty())) && w.AuditStage == 5);

            item.Value = counterHealthChecks.Count();
            List<VRVM> ret = new List<VRVM> { item };
            return ret;
        }
        /// <summary>
        /// Same tuner condition as VR02, but for audit stage 3.
        /// </summary>
        private List<VRVM> pullVR06Data(DataRetrieverInputVM dataToObtain)
        {
            var item = new VRVM { };
            var counterHealthChecks = queryDataService.GetCounterHealthChecksWhere(w =>
                    (!w.VerificationTunerOdooUserId.IsNullOrEmpty() || (w.VerificationTuner.IsNotNullOrEmpty())) && w.AuditStage == 3);

            item.Value = counterHealthChecks.Count();
            List<VRVM> ret = new List<VRVM> { item };
            return ret;
        }
        /// <summary>
        /// Counts every check at audit stage 8, whatever its tuner fields hold.
        /// </summary>
        private List<VRVM> pullVR07Data(DataRetrieverInputVM dataToObtain)
        {
            var item = new VRVM { };
            var counterHealthChecks = queryDataService.GetCounterHealthChecksWhere(w =>
                    w.AuditStage == 8);

            item.Value = counterHealthChecks.Count();
            List<VRVM> ret = new List<VRVM> { item };
            return ret;
        }
        /// <summary>
        /// Counts every check at audit stage 6.
        /// </summary>
        private List<VRVM> pullVR08Data(DataRetrieverInputVM dataToObtain)
        {
            var item = new VRVM { };
            var counterHealthChecks = queryDataService.GetCounterHealthChecksWhere(w =>
                    w.AuditStage == 6);

            item.Value = counterHealthChecks.Count();
            List<VRVM> ret = new List<VRVM> { item };
            return ret;
        }
        /// <summary>
        /// Counts every check at audit stage 7.
        /// </summary>
        private List<VRVM> pullVR09Data(DataRetrieverInputVM dataToObtain)
        {
            var item = new VRVM { };
            var counterHealthChecks = queryDataService.GetCounterHealthChecksWhere(w =>
                    w.AuditStage == 7);

            item.Value = counterHealthChecks.Count();
            List<VRVM> ret = new List<VRVM> { item };
            return ret;
        }
        /// <summary>
        /// Counts checks whose AllocationDateTime is set, across all stages.
        /// </summary>
        private List<VRVM> pullVR15Data(DataRetrieverInputVM dataToObtain)
        {
            var item = new VRVM { };
            var counterHealthChecks = queryDataService.GetCounterHealthChecksWhere(w =>
                    !w.AllocationDateTime.IsNullOrEmpty());

            item.Value = counterHealthChecks.Count();
            List<VRVM> ret = new List<VRVM> { item };
            return ret;
        }
    }
}
