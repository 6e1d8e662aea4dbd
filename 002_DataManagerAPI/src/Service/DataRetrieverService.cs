/*
 * Part of a data retrieval service that resolves branches from branch or area ids, works out
 * branch-local times and metric thresholds, and shapes time-series rows for charts. Timestamps are
 * snapped to minute, quarter-hour, hour or day buckets. Missing buckets are padded with a default
 * value, and values can be turned into running totals up to a cut-off. Other members query a
 * GraphQL endpoint for device health-check uploads from the last 15 minutes, keeping the newest
 * upload per serial, and collect the file URLs of successful post-process logs for a day. Most
 * lookups go through the shared queryDataService.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using DataManagerAPI.Databases.RetailCamControlPanel;
using DataManagerAPI.Helpers;
using DataManagerAPI.Models;
using DataManagerAPI.ViewModels;
using FensaTix.TORTELIOEnum;
using Microsoft.AspNetCore.Mvc;
using NodaTime;
using NodaTime.TimeZones;
using RestSharp;

namespace DataManagerAPI.Service
{
    public partial class DataRetrieverService
    {
        /// <summary>
        /// Type 2 treats typeId as a branch id, and type 3 treats it as an area id whose BranchId
        /// is then looked up. Ids are compared as strings, so typeId must match the text form of
        /// the id. If the type is anything else, nothing matches (First throws), or any other
        /// exception occurs, the method returns a new empty Ffbranches rather than null.
        /// </summary>
        public Ffbranches getBranch( int type, string typeId)
        {
            try
            {
                if (type == 2)
                {
                    return queryDataService.GetFfbranchesWhere(w => w.Id.ToString() == typeId && w.IsDeleted == false).First();
                }
                else if (type == 3)
                {
                    var area = queryDataService.GetFfareasWhere(w => w.Id.ToString() == typeId).First();
                    return queryDataService.GetFfbranchesWhere(w => w.Id == area.BranchId && w.IsDeleted == false).First();
                }
            }
            catch (Exception ex)
            {

            }
            return new Ffbranches();
        }

        /// <summary>
        /// Type 2 matches branch ids in typeIds directly. Type 3 collects the BranchId of each
        /// non-deleted matching area and then loads those branches, so several areas in one branch
        /// still yield that branch once. Other types, or an exception, give an empty list.
        /// </summary>
        public List<Ffbranches> getBranches(int type, List<string> typeIds)
        {
            try
            {
                if (type == 2)
                {
                    return queryDataService.GetFfbranchesWhere(w => typeIds.Contains(w.Id.ToString()) && w.IsDeleted == false).ToList();
                }
                else if (type == 3)
                {
                    List<long> bids = queryDataService.GetFfareasWhere(w=> typeIds.Contains(w.Id.ToString()) && w.IsDeleted == false).Select(s => s.BranchId).ToList();
                    return queryDataService.GetFfbranchesWhere(w => bids.Contains(w.Id) && w.IsDeleted == false).ToList();
                }
            }
            catch (Exception ex)
            {

            }
            return new List<Ffbranches>();
        }

        /// <summary>
        /// Throws if no branch has this id, because First is called outside any try. A Timezone
        /// value containing "tmz" is replaced by "UTC" before conversion. getStartOfDay chooses
        /// Utility.GetStartofLocalDateTime instead of Utility.GetLocalDateTime.
        /// </summary>
        public DateTime getBranchLocalTime(long branchId, bool getStartOfDay = false)
        {
            var b = queryDataService.GetFfbranchesWhere(w => branchId == w.Id).First();

            if (getStartOfDay)
            {
                return Utility.GetStartofLocalDateTime(DateTime.UtcNow,
                    !b.Timezone.Contains("tmz") ? b.Timezone : "UTC");
            }
            else
                return Utility.GetLocalDateTime(DateTime.UtcNow, !b.Timezone.Contains("tmz") ? b.Timezone : "UTC");
        }

        /// <summary>
        /// Loads the company's metric definitions once, then the threshold configurations for this
        /// type and typeId that reference them.
        /// </summary>
        public double getThreshold(string metricCategory, long companyId, int type, string typeId,int ThresholdCount,int defaultThreshold)
        {
            var mdList = queryDataService.GetMetricDefinitionsWhere(w => w.CompanyId == companyId).ToList();
            var mdIds = mdList.Select(s => s.Id).ToList();

            var beDataList = queryDataService.GetMetricThresholdConfigurationWhere(
                    w => w.Type == type && w.TypeId == typeId && mdIds.Contains(w.MetricDefinitionId)).ToList();

            // Attaches each definition in memory so the filter below can read MetricCode and
            // ThresholdCount without further queries.
            beDataList.ForEach(mtc =>
            {
                mtc.MetricDefinition = mdList.Find(f => f.Id == mtc.MetricDefinitionId);
            });

            // The same filter runs twice: once to test for a match and once to read ThresholdValue
            // from the first match. If no configuration has the requested MetricCode and
            // ThresholdCount, defaultThreshold is returned instead.
            return beDataList.Where(f => f.MetricDefinition.CompanyId == companyId && f.MetricDefinition.ThresholdCount == ThresholdCount && f.MetricDefinition.MetricCode == metricCategory && f.Type == type && f.TypeId == typeId).FirstOrDefault() != null ? beDataList.Where(f => f.MetricDefinition.CompanyId == companyId && f.MetricDefinition.ThresholdCount == ThresholdCount && f.MetricDefinition.MetricCode == metricCategory && f.Type == type && f.TypeId == typeId).First()
                .ThresholdValue : defaultThreshold;
        }

        /// <summary>
        /// Truncates input to the start of its bucket. DataIntervalValue matters only for MINUTES,
        /// where 15 gives quarter-hour buckets and any other value gives whole minutes. Unknown
        /// intervals return input unchanged.
        /// </summary>
        private DateTime ProcessDateTimeToIntervalDateTime(DataRetrieverTypeVM dataToObtain,
            DateTime input)
        {
            DateTime output = new DateTime(); 
            switch (dataToObtain.DataInterval)
            {
                case "MINUTES":
                    output = input.Date.AddMinutes(input.Hour * 60 + input.Minute);
                    if (dataToObtain.DataIntervalValue == 15)
                    {
                        // Integer division floors the minute-of-day to a multiple of 15. For
                        // example, 10:37 is 637 minutes, 637/15 = 42, and 42*15 = 630, so the
                        // output is 10:30.
                        output = input.Date.AddMinutes(((input.Hour * 60 + input.Minute) / 15) * 15);
                    }
                    break;
                case "HOURS":
                    output = input.Date.AddHours(input.Hour);
                    break;
                case "DAYS":
                    output = input.Date;
                    break;
                default:
                    output = input;
                    break;
            }

            return output;
        }

        /// <summary>
        /// Pads result so every bucket in the fill range has a row, but only for the first entry of
        /// IDs (First throws if IDs is empty). The range falls back to StartDateTime and
        /// EndDateTime when the Fill dates are null. The passed list is modified in place, and the
        /// returned sequence is ordered by ID, then time.
        /// </summary>
        private IEnumerable<DataRetrieverDataObject> FillEmptyData(List<DataRetrieverDataObject> result, DataRetrieverTypeVM dataToObtain,Dictionary<string,string> IDToName,object defaultValue)
        {
            var dateTimeList = new List<DateTime>();
            var id = dataToObtain.IDs.First();
            var st = dataToObtain.FillDataFromThisDate ?? dataToObtain.StartDateTime;
            var et = dataToObtain.FillDataTillThisDate ?? dataToObtain.EndDateTime;

            Dictionary<long, List<DateTime>> allDateTimeList =
                new Dictionary<long, List<DateTime>>();

            switch (dataToObtain.DataInterval)
            {
                case "MINUTES":

                    dateTimeList = Utility.GetAllMinuteBetweenTwoDate(st, et);
                    if (dataToObtain.DataIntervalValue == 15)
                    {
                        // Grouping every minute by its quarter-hour key leaves one timestamp per
                        // 15-minute bucket. This uses the same rounding as
                        // ProcessDateTimeToIntervalDateTime, so existing rows line up with the
                        // generated times.
                        dateTimeList = dateTimeList.GroupBy(x => x.Date.AddMinutes(((x.Hour * 60 + x.Minute) / 15) * 15)).Select(x=>x.Key).ToList();
                    }
                    break;
                case "HOURS":
                    // When ObtainInterval is 1, hours run from 00:00 to 23:00 of the server's
                    // current local date, and st and et are ignored.
                    if (dataToObtain.ObtainInterval == 1 && dataToObtain.ObtainInterval != null)
                    {
                        dateTimeList = Utility.GetAllHourBetweenTwoDate(DateTime.Today, DateTime.Today.AddHours(23));
                    }
                    else
                    {
                        dateTimeList = Utility.GetAllHourBetweenTwoDate(st, et);
                    }

                    break;
                case "DAYS":
                    dateTimeList = Utility.GetAllDayBetweenTwoDate(st, et);
                    break;
            }

            foreach (DateTime time in dateTimeList)
            {
                
                    // The ID match is case-insensitive and the time match is exact. Existing rows
                    // must already be bucketed to these times, or a default row is added beside
                    // them.
                    var t = result.FirstOrDefault(x => x.ID.ToString().ToLower()== id.ToString().ToLower()
                                                       && x.ValueDateTime == time);
                    if (t == null)
                    {
                        // IDToName must use lowercase keys; a missing name becomes "". Thresholds,
                        // graph max and StartTime are copied from the first existing row, so they
                        // are null (StartTime is st) when result starts empty.
                        result.Add(new DataRetrieverDataObject()
                        {
                            ID = id.ToString().ToLower(),
                            Name = IDToName.ContainsKey(id.ToString().ToLower())?IDToName[id.ToString().ToLower()]:"",
                            ValueDateTime = time,
                            Value =  defaultValue,
                            Threshold1 = result.FirstOrDefault()?.Threshold1,
                            Threshold2 = result.FirstOrDefault()?.Threshold2,
                            GraphMaxValue = result.FirstOrDefault()?.GraphMaxValue,
                            StartTime = result.FirstOrDefault()?.StartTime ?? st
                        });
                    }

            }

            var w = result.OrderBy(x => x.ID).ThenBy(x => x.ValueDateTime);

            return w;
        }
        
        /// <summary>
        /// Sorts by time and replaces each Value at or before cumulativeUpTo with the running sum;
        /// later rows keep their own values. Null values add nothing but still receive the sum so
        /// far, so 2, null, 3 become 2, 2, 5. The row objects themselves are changed, so the
        /// caller's rows change too.
        /// </summary>
        private IEnumerable<DataRetrieverDataObject> ProcessCumulative(List<DataRetrieverDataObject> result, DateTime cumulativeUpTo)
        {
            result =
                result.OrderBy(o => o.ValueDateTime).ToList();
            
            double cumulatedValue = 0;
            result = result.Select(s =>
            {
                //only calculate data already past, no need to sum up those to the future
                if (s.ValueDateTime <= cumulativeUpTo)
                {
                    if (s.Value != null)
                    {
                        // Value must hold a boxed double; unboxing any other type throws
                        // InvalidCastException.
                        cumulatedValue += (double)s.Value;
                    }
                    s.Value = cumulatedValue;
                }
                return s;
            }).ToList();

            return result;
        }

        /// <summary>
        /// Thresholds and graph bounds default to 0 when omitted; Name and StartTime are left
        /// unset.
        /// </summary>
        private DataRetrieverDataObject ProcessToDataObject(string ID, string propertyName, DateTime ValueDateTime,
            object Value, int t1 = 0, int t2 = 0,int min=0, int max=0)
        {
            return new DataRetrieverDataObject
            {
                ID = ID,
                ValueDateTime = ValueDateTime,
                Value = Value,
                PropertyName = propertyName,
                Threshold1 = t1,
                Threshold2 = t2,
                GraphMinValue = min,
                GraphMaxValue= max
            };
        }

        /// <summary>
        /// Always reports success with an empty Data list.
        /// </summary>
        public async Task<ResponseWithDataVM<List<string>>> ReadSiteHealthCheckOutput()
        {

            ResponseWithDataVM<List<string>> response = new ResponseWithDataVM<List<string>>();

            response.IsSuccessful = true;
            response.Data = new List<string>();

            await Task.Run(() =>
            {
            });

            return response;
        }


        /// <summary>
        /// Queries health-check uploads for payload.Serial over the last 15 UTC minutes and
        /// returns, for each serial, the row with the latest UploadedUTCDateTime. An empty Serial,
        /// a non-OK status or any exception gives an empty list.
        /// </summary>
        public List<DeviceHealthCheckLogViewModel> GetOperatingDevicesFromDruidThroughGraphql(
            DeviceHealthCheckLogViewModel payload)
        {
            List<DeviceHealthCheckLogViewModel> myList = new List<DeviceHealthCheckLogViewModel>();
            List<DeviceHealthCheckLogViewModel> returnList = new List<DeviceHealthCheckLogViewModel>();
            try
            {
                var DruidApiEndTimeString = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss");
                var DruidApiStartTimeString = (DateTime.UtcNow - new TimeSpan(0, 15, 0)).ToString("yyyy-MM-dd HH:mm:ss");
                if (payload.Serial != "")
                {
                    var client = new RestClient(SystemSettingService.GetGraphqlServerURL());
                    client.Timeout = -1;
                    var request = new RestRequest(Method.POST);
                    request.AddHeader("Content-Type", "application/json");
                    // JsonConvert.ToString turns the serial into a quoted, escaped string literal
                    // inside the query text. The time window is embedded as a comparison
                    // expression on uploadedUtcDateTime, and limit 9999 with page 1 requests a
                    // single page.
                    string query = $"query {{\r\n  deviceHealthCheck(\r\n    limit: 9999\r\n    page: 1\r\n    serial: {Newtonsoft.Json.JsonConvert.ToString(payload.Serial)},\r\n    uploadedUtcDateTime: \">= '{DruidApiStartTimeString}' and <= '{DruidApiEndTimeString}'\"\r\n  ) {{\r\n    data {{\r\n      serial\r\n      uploadedUTCDateTime\r\n    }}\r\n    count\r\n  }}\r\n}}";
                    request.AddParameter("application/json", Newtonsoft.Json.JsonConvert.SerializeObject(new { query = query, variables = new { } }), ParameterType.RequestBody);
                    IRestResponse response = client.Execute(request);
                    if (response.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        
                        dynamic data = Newtonsoft.Json.Linq.JObject.Parse(response.Content);
                        myList = data["data"]["deviceHealthCheck"]["data"].ToObject<List<DeviceHealthCheckLogViewModel>>();
                    }
                    Dictionary<string, string> dict = new Dictionary<string, string>();
                    if (myList != null)
                    {
                        foreach (DeviceHealthCheckLogViewModel OnlineDevice in myList)
                        {
                            // The first row for a serial is stored. A later row replaces it only
                            // if DateTime.Parse shows its time is strictly later, so 10:05 beats
                            // 10:01 but an equal time keeps the first.
                            if (!dict.Any(s => s.Key == OnlineDevice.Serial))
                            {
                                dict.Add(OnlineDevice.Serial, OnlineDevice.UploadedUTCDateTime);
                            }
                            else
                            {
                                string LastlogUtcTimeInDict = dict[OnlineDevice.Serial];
                                var result = DateTime.Compare(DateTime.Parse(OnlineDevice.UploadedUTCDateTime), DateTime.Parse(LastlogUtcTimeInDict));
                                if (result > 0)
                                {
                                    dict[OnlineDevice.Serial] = OnlineDevice.UploadedUTCDateTime;
                                }
                            }
                        }

                        foreach (var ele in dict)
                        {
                            // Maps each winning serial and time back to its row by exact string
                            // equality on the stored time text, taking the first such row.
                            returnList.Add(myList.Where(w => w.Serial == ele.Key &&
                                                             w.UploadedUTCDateTime == ele.Value).FirstOrDefault());
                        }
                    }
                }

            }
            catch
            {
            }

            return returnList;
        }

        /// <summary>
        /// Gathers the FileUrl of logs with Status 1 and a non-empty URL, for companies flagged
        /// NeedPostProcess. ProcessedDate must fall from the given ProcessedDate up to the next
        /// midnight, so passing a midnight value covers the whole day.
        /// </summary>
        public async Task<ResponseVM> GetPostProcessedFilesDownloadUrl(DateTime ProcessedDate)
        {
            ResponseVM response = new ResponseVM();
            try
            {
                var CompanyToProcess = queryDataService.GetCompanyBusPostProcesses(w => w.NeedPostProcess == true);

                DateTime ProcessedDateEnd = ProcessedDate.Date.AddDays(1);
                if (!CompanyToProcess.IsNullOrEmpty() && CompanyToProcess.Count() > 0)
                {
                    List<long> CompanyIdList = CompanyToProcess.Select(s => s.CompanyId).ToList();
                    List<CompanyBusPostProcessLogs> TheseCompanyBusPostProcessLogs = queryDataService.GetCompanyBusPostProcessLogs(w => CompanyIdList.Contains(w.CompanyId) &&
                                                                                                                 w.Status == 1 &&
                                                                                                                 w.ProcessedDate >= ProcessedDate &&
                                                                                                                 w.ProcessedDate < ProcessedDateEnd &&
                                                                                                                 w.FileUrl != null && w.FileUrl != "").ToList();
                    if (!TheseCompanyBusPostProcessLogs.IsNullOrEmpty() && TheseCompanyBusPostProcessLogs.Count() > 0)
                    {
                        List<string> DownloadUrlList = TheseCompanyBusPostProcessLogs.Select(s => s.FileUrl).ToList();
                        response.IsSuccessful = true;
                        response.Data = DownloadUrlList;
                    }
                    else
                    {
                        // Flagged companies exist but none has a usable log; IsSuccessful is true
                        // only when at least one URL is found.
                        response.IsSuccessful = false;
                        response.ErrorMessage = $"All post process failed";
                    }
                }
                else
                {
                    response.IsSuccessful = false;
                    response.ErrorMessage = $"No company need post process";
                }

            }
            catch (Exception Ex)
            {
                // IsSuccessful is not set here, and the exception text is returned as
                // ErrorMessage.
                response.ErrorMessage = Utility.ConvertModelToString(Ex, false);
            }
            return response;
        }
    }
}
