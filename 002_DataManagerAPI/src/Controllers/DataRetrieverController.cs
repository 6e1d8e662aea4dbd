/*
 * Exposes HTTP endpoints that read occupancy data, send it to Python processing through
 * ProcessManagerService, and write the results back through QueryDataService or a direct
 * RetailCamControlPanelContext. The three PL-count processors share one pattern. They choose
 * sites, work out each site's local last-hour end and that weekday's operating hours, and load
 * minute rows. They keep only rows inside operating hours, group them per site, send each group to
 * Python, and copy the returned occupancy back onto matching rows by timestamp. The health-check
 * endpoint follows the same selection and filtering steps but builds analysis requests and stores
 * the issues that come back as SiteHealthChecks. The threshold, Pinot and bus endpoints are thin
 * wrappers that reshape service results into JSON.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using DataManagerAPI.ViewModels;
using VelbeMex.ViewModel;
using DataManagerAPI.Databases.RetailCamControlPanel;
using DataManagerAPI.EnumItem;
using DataManagerAPI.Models;
using DataManagerAPI.Helpers;
using DataManagerAPI.Service;
using static DataManagerAPI.Helpers.Utility;
using static DataManagerAPI.Helpers.VariableExtension;

namespace DataManagerAPI.Controllers
{
    /// <summary>
    /// The route template "[controller]/[action]" puts each public method at
    /// DataRetriever/&lt;MethodName&gt;.
    /// </summary>
    [ApiController]
    [Route("[controller]/[action]")]
    public class DataRetrieverController : ControllerBase
    {
        /// <summary>
        /// Built in the constructor with the same QueryDataService instance this controller uses,
        /// so both work through one query service.
        /// </summary>
        private readonly ThresholdService thresholdService;
        /// <summary>
        /// The only service here created without the database context; every Python call in this
        /// controller goes through it.
        /// </summary>
        private readonly ProcessManagerService processManagerService;
        private readonly DataRetrieverService dataRetrieverService;
        private readonly QueryDataService queryDataService;
        private readonly DataObjectService dataObjectService;

        /// <summary>
        /// Each service is constructed by hand from the single injected context, so all
        /// context-based services in one request share that context instance.
        /// </summary>
        public DataRetrieverController(RetailCamControlPanelContext retailCamControlPanelContext)
        {
            processManagerService = new ProcessManagerService();
            dataRetrieverService = new DataRetrieverService(retailCamControlPanelContext);
            queryDataService = new QueryDataService(retailCamControlPanelContext);
            // Must come after queryDataService is assigned, because ThresholdService receives that
            // instance.
            thresholdService = new ThresholdService(retailCamControlPanelContext, queryDataService);
            dataObjectService = new DataObjectService(retailCamControlPanelContext);
        }

        #region Threshold

        /// <summary>
        /// Maps every posted DataRetrieverTypeVM to one ReturnDataVM through
        /// ThresholdService.GetThreshold, keeping input order.
        /// </summary>
        [HttpPost]
        public JsonResult GetThreshold([FromBody] List<DataRetrieverTypeVM> dataRetrieverTypeVMs)
        {
            List<ReturnDataVM> thresholds = new();
            try
            {
                // Select is lazy, so GetThreshold runs during ToList inside the try. If any item
                // throws, the assignment never happens and the response is the empty list created
                // above, with no partial results.
                thresholds = dataRetrieverTypeVMs.Select(x => thresholdService.GetThreshold(x)).ToList();
            }
            catch (Exception)
            {
            }
            var jsonResult = thresholds.ToJsonResult();
            return jsonResult;
        }

        /// <summary>
        /// Unlike GetThreshold, a failure here is reported: the exception message itself becomes
        /// the JSON body instead of an empty list.
        /// </summary>
        [HttpPost]
        public JsonResult GetMetricThreshold([FromBody] MetricThresholdInput data)
        {
            List<MetricThresholdOutput> outputs = new();
            try
            {
                outputs = thresholdService.GetMetricThreshold(data);
            }
            catch (Exception ex)
            {
                return ex.Message.ToJsonResult();
            }

            return outputs.ToJsonResult();
        } 

        #endregion Threshold

        #region Processing

        /// <summary>
        /// This function process PL count occupancy data for the latest minute in phython API
        /// </summary>
        [HttpGet]
        public JsonResult ProcessBranchOccupancyPLCount(long branchId = 0, DateTime? selectedDateTime = null)
        {
            // The default window ends at the last completed hour in UTC. A supplied
            // selectedDateTime replaces it with that day's end, and that end is then used for
            // every branch without timezone conversion.
            var utcCurrentDatetime = DateTime.UtcNow; // get current utc datetime
            var utcEndOfLastHour = utcCurrentDatetime.GetEndOfLastHourDateTime(); // get the current hour and -1, cut off all the minutes

            var selectedEndTime = utcEndOfLastHour;
            if (selectedDateTime != null)
            {
                selectedEndTime = selectedDateTime.GetEndOfDayDateTime();
            }

            List<Ffbranches> branches = new List<Ffbranches>();
            List<FfbranchOperatingHours> operatingHours = new List<FfbranchOperatingHours>();
            List<FfbranchMinuteOccupancyValues> minuteOccupancyData = new List<FfbranchMinuteOccupancyValues>();
            List<FfbranchMinuteOccupancyValues> filteredOccupancyData = new List<FfbranchMinuteOccupancyValues>();

            Dictionary<long, DateTime> branchLastHourDate = new Dictionary<long, DateTime>();
            Dictionary<long, List<FfbranchOperatingHours>> branchOperatingHourList = new Dictionary<long, List<FfbranchOperatingHours>>(); // each branch operating hour using the local date time

            List<long> bids = new List<long>();

            try
            {
                // branchId of 0 means no single branch was requested; the service decides which
                // branches qualify from branchId and selectedDateTime.
                branches = dataRetrieverService.getPLCountBranches(branchId, selectedDateTime);

                bids = branches.Select(s => s.Id).ToList();
                // Operating hours for all candidate branches are fetched once and filtered in
                // memory per branch below.
                operatingHours = queryDataService.GetFfbranchOperatingHoursWhere(w => bids.Contains(w.BranchId)).ToList();

                // Builds two maps keyed by branch id: the local last-hour end, and that weekday's
                // operating-hour rows. Dictionary.Add throws on a repeated branch id, which ends
                // the whole call in the outer catch.
                branches.ForEach(s =>
                {
                    var LastHourTime = selectedEndTime;

                    // Get the last hour date time to start process branch occupancy data
                    if(selectedDateTime == null)
                    {
                        // Only in automatic mode is the UTC last-hour end converted to the
                        // branch's own timezone, so branches in different zones can get different
                        // local times from the same run.
                        LastHourTime = Utility.GetLocalDateTime(utcEndOfLastHour, s.Timezone);
                    }
                    

                    // if the last hour date time is equal to 23 which is complete 24 hours 
                    if (LastHourTime.Hour == 23)
                    {
                        // Only branches whose last-hour end falls in hour 23 are processed, which
                        // limits processing to branches whose local day is complete. With a
                        // selected date, the value from GetEndOfDayDateTime decides this for every
                        // branch at once.
                        branchLastHourDate.Add(s.Id, LastHourTime);
                        // DayOfWeek is cast to int to match the Day column. For example, Sunday
                        // gives 0 and Saturday gives 6.
                        branchOperatingHourList.Add(s.Id, operatingHours.Where(w => w.BranchId == s.Id && w.Day == (int)LastHourTime.DayOfWeek).ToList());
                    }
                });


                // bids is narrowed to the branches that passed the hour-23 check, so minute data
                // is loaded only for them.
                bids = branchLastHourDate.Keys.ToList();
                minuteOccupancyData = dataRetrieverService.getPLCountAllMinuteOccupancy(bids, selectedDateTime, selectedEndTime, branchLastHourDate);

                // Main process in usage
                branches = branches.Where(w => bids.Contains(w.Id)).ToList();
                // The service gets the branch list, the per-branch operating hours and local end
                // times, and returns only the minute rows inside operating hours.
                filteredOccupancyData = dataRetrieverService.filterPLCountInOperatingHour(branches, branchOperatingHourList, minuteOccupancyData, branchLastHourDate);

                // One group per branch; each group is one Python request.
                var groupFilteredOccupancyData = filteredOccupancyData.GroupBy(x => x.BranchId).ToList();
                // Logs how many branches have rows to send, not the row count.
                Utility.WriteLogs("Total count : " + groupFilteredOccupancyData.Count().ToString() + " at " + DateTime.UtcNow.ToString("yyyy-MM-dd hh:mm"), "MiscLogs\\PLTempLogging\\", "TotalProcess.log", true);

                // A counter shared by all group lambdas, used only in log lines.
                var processedCount = 0;

                // Each group is handled in its own try, so a failure for one branch is logged and
                // does not stop the other branches.
                groupFilteredOccupancyData.ForEach(async oriOccupancyData =>
                {
                    try
                    {
                        List<ViewModels.OccupancyForPython> occupancyList = new List<ViewModels.OccupancyForPython>();
                        List<FfbranchMinuteOccupancyValues> UpdatedResultList = new List<FfbranchMinuteOccupancyValues>();
                        List<ViewModels.OccupancyForPython> pythonPostCountResultList = new List<ViewModels.OccupancyForPython>();

                        // The Python input is the PreCountOccupancy of each minute row, keyed by
                        // the timestamp form of its ValueDateTime; that same key is used to match
                        // results back.
                        occupancyList = oriOccupancyData.Select(s => new ViewModels.OccupancyForPython() { Timestamp = ConvertToTimestamp(s.ValueDateTime), Occupancy = s.PreCountOccupancy }).ToList();

                        var pythonResponse = new ApiResponse();
                        // The group key, the branch id, is passed along with the points.
                        var taskPythonProcessingForLiveOccupancy = processManagerService.PythonProcessingForLiveOccupancy(occupancyList, oriOccupancyData.Key);

                        pythonResponse = await taskPythonProcessingForLiveOccupancy;
                        // Results are used only when Status equals 200. Any other status leaves
                        // the result list empty, and nothing is written.
                        if (pythonResponse.Status == Convert.ToInt32(HttpStatusCode.OK))
                        {
                            // The "as" cast yields null when Data is not a
                            // List<OccupancyForPython>; the null check below then skips the write.
                            pythonPostCountResultList = pythonResponse.Data as List<ViewModels.OccupancyForPython>;
                        }

                        if (pythonPostCountResultList != null && pythonPostCountResultList.Count > 0)
                        {
                            pythonPostCountResultList.ForEach(x =>
                            {
                                // Each returned point is matched to the first row in the group
                                // with the same converted timestamp. Returned timestamps with no
                                // matching row are dropped.
                                var data = oriOccupancyData.FirstOrDefault(y => ConvertToTimestamp(y.ValueDateTime) == x.Timestamp);
                                if (data != null)
                                {
                                    // The result is written onto the loaded entity itself, so the
                                    // UpdateRange call below persists the change;
                                    // PreCountOccupancy is left as it was.
                                    data.PlcountOccupancy = (int)x.Occupancy;
                                    UpdatedResultList.Add(data);
                                }
                            });

                            if (UpdatedResultList.Count() > 0)
                            {
                                // Skipped when no returned timestamp matched, so no empty update
                                // is sent.
                                queryDataService.FfBranchMinuteOccupancyValueUpdateRange(UpdatedResultList);
                            }

                            // Written only when Python returned at least one point; the
                            // pre-increment makes the first logged number 1.
                            Utility.WriteLogs("Processed : " + (++processedCount).ToString() + " at " + DateTime.UtcNow.ToString("yyyy-MM-dd hh:mm") + " (" + oriOccupancyData.Key.ToString() + ")", "MiscLogs\\PLTempLogging\\", "Processed.log", true);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Failures increment the same counter, so processed numbers in the log
                        // count failed and successful groups together.
                        Utility.WriteLogs(DateTime.UtcNow.ToString("yyyy-MM-dd hh:mm") + " on (" + (++processedCount).ToString() + ") Branch: " + oriOccupancyData.Key.ToString() + "\n" + Utility.ProcessExceptionDetails(ex), "MiscLogs\\PLTempLogging\\", "Processed.log", true);
                    }
                });

                using (WebClient client = new WebClient())
                {
                    // A GET to the heartbeat action with this endpoint's name as ServiceName. If
                    // the call throws, the whole request returns the fail response even though
                    // group work has started.
                    var HeartBeatApi = Utility.GetRetailCamModuleURL() + "api/action/SendHeartBeatToDB?ServiceName=ProcessBranchOccupancyPLCount";
                    client.DownloadString(HeartBeatApi);
                }
            }
            catch (Exception ex)
            {
                // Anything thrown while selecting sites, loading data or sending the heartbeat
                // ends here with the formatted exception details.
                return ResponseVM.CreateFail(Utility.ProcessExceptionDetails(ex)).ToJsonResult();
            }

            // An empty success message; per-branch outcomes appear only in the log files.
            return ResponseVM.CreateSuccess("").ToJsonResult();
        }

        /// <summary>
        /// This function process PL count occupancy data for the latest minute in phython API for each area
        /// </summary>
        [HttpGet]
        public JsonResult ProcessAreaOccupancyPLCount(long areaId = 0, DateTime? selectedDateTime = null)
        {
            // Same time-window rules as ProcessBranchOccupancyPLCount, applied to areas through
            // their parent branch's timezone.
            var utcCurrentDatetime = DateTime.UtcNow; // get current utc datetime
            var utcEndOfLastHour = utcCurrentDatetime.GetEndOfLastHourDateTime(); // get the current hour and -1, cut off all the minutes

            var selectedEndTime = utcEndOfLastHour;
            if (selectedDateTime != null)
            {
                selectedEndTime = selectedDateTime.GetEndOfDayDateTime();
            }

            List<Ffareas> areas = new List<Ffareas>();
            List<FfbranchOperatingHours> operatingHours = new List<FfbranchOperatingHours>();
            List<FfareaMinuteOccupancyValues> minuteOccupancyData = new List<FfareaMinuteOccupancyValues>();
            List<FfareaMinuteOccupancyValues> filteredOccupancyData = new List<FfareaMinuteOccupancyValues>();

            Dictionary<long, DateTime> areaLastHourDate = new Dictionary<long, DateTime>();
            Dictionary<long, List<FfbranchOperatingHours>> areaOperatingHourList = new Dictionary<long, List<FfbranchOperatingHours>>(); // each branch operating hour using the local date time

            List<long> aids = new List<long>();
            List<long> bids = new List<long>();
            Dictionary<long, Ffbranches> areaBranchPair = new Dictionary<long, Ffbranches>();
            List<Ffbranches> branches = new List<Ffbranches>();

            try
            {
                // areaId of 0 lets the service choose the areas; otherwise the selection is driven
                // by the id and the optional date.
                areas = dataRetrieverService.getPLCountAreas(areaId, selectedDateTime);

                bids = areas.Select(s => s.BranchId).ToList();
                // Parent branches whose Timezone contains "tmz" are dropped here, and their areas
                // then get no pair below.
                branches = queryDataService.GetFfbranchesWhere(w => bids.Contains(w.Id) && !w.Timezone.Contains("tmz")).ToList();

                // bids is rebuilt from the branches that remain, so operating hours are loaded
                // only for usable branches.
                bids = branches.Select(s => s.Id).ToList();

                // Pairs each area id with its parent branch. An area whose branch was filtered
                // out, or not returned, has no entry, and Add throws on a repeated area id.
                areas.ForEach(a =>
                {
                    var branch = branches.Where(w => w.Id == a.BranchId).FirstOrDefault();
                    if (!branch.IsNullOrEmpty())
                    {
                        areaBranchPair.Add(a.Id, branch);
                    }
                });

                // Operating hours are stored per branch, so areas use their parent branch's hours.
                operatingHours = queryDataService.GetFfbranchOperatingHoursWhere(w => bids.Contains(w.BranchId)).ToList();

                // Same hour-23 check as the branch version, but the timezone and operating hours
                // come from the paired branch.
                areas.ForEach(s =>
                {
                    if (!areaBranchPair.ContainsKey(s.Id)) return; // an area whose branch has no usable timezone has no pair
                    var LastHourTime = selectedEndTime;

                    // Get the last hour date time to start process branch occupancy data
                    if (selectedDateTime == null)
                    {
                        LastHourTime = Utility.GetLocalDateTime(utcEndOfLastHour, areaBranchPair[s.Id].Timezone);
                    }
    

                    // if the last hour date time is equal to 23 which is complete 24 hours 
                    if (LastHourTime.Hour == 23)
                    {
                        // Areas are keyed by area id while the operating-hour rows inside belong
                        // to the branch.
                        areaLastHourDate.Add(s.Id, LastHourTime);
                        areaOperatingHourList.Add(s.Id, operatingHours.Where(w => w.BranchId == areaBranchPair[s.Id].Id && w.Day == (int)LastHourTime.DayOfWeek).ToList());
                    }
                });


                // Only areas that passed the pairing and hour-23 checks are carried forward.
                aids = areaLastHourDate.Keys.ToList();
                minuteOccupancyData = dataRetrieverService.getAreaPLCountAllMinuteOccupancy(aids, selectedDateTime, selectedEndTime, areaLastHourDate);

                // Main process in usage
                areas = areas.Where(w => aids.Contains(w.Id)).ToList();
                // Mirrors the branch filter, with areas and area minute rows.
                filteredOccupancyData = dataRetrieverService.filterAreaPLCountInOperatingHour(areas, areaOperatingHourList, minuteOccupancyData, areaLastHourDate);

                // Groups by AreaId, so each Python request covers one area.
                var groupFilteredOccupancyData = filteredOccupancyData.GroupBy(x => x.AreaId).ToList();
                Utility.WriteLogs("Total count : " + groupFilteredOccupancyData.Count().ToString() + " at " + DateTime.UtcNow.ToString("yyyy-MM-dd hh:mm"), "MiscLogs\\PLTempLogging\\", "TotalProcess.log", true);

                var processedCount = 0;

                // Same per-group flow as the branch endpoint, but with area rows and
                // FfAreaMinuteOccupancyValueUpdateRange.
                groupFilteredOccupancyData.ForEach(async oriOccupancyData =>
                {
                    try
                    {
                        List<ViewModels.OccupancyForPython> occupancyList = new List<ViewModels.OccupancyForPython>();
                        List<FfareaMinuteOccupancyValues> UpdatedResultList = new List<FfareaMinuteOccupancyValues>();
                        List<ViewModels.OccupancyForPython> pythonPostCountResultList = new List<ViewModels.OccupancyForPython>();

                        // The area id, not the branch id, is the key sent to Python below.
                        occupancyList = oriOccupancyData.Select(s => new ViewModels.OccupancyForPython() { Timestamp = ConvertToTimestamp(s.ValueDateTime), Occupancy = s.PreCountOccupancy }).ToList();

                        var pythonResponse = new ApiResponse();
                        var taskPythonProcessingForLiveOccupancy = processManagerService.PythonProcessingForLiveOccupancy(occupancyList, oriOccupancyData.Key);

                        pythonResponse = await taskPythonProcessingForLiveOccupancy;
                        if (pythonResponse.Status == Convert.ToInt32(HttpStatusCode.OK))
                        {
                            pythonPostCountResultList = pythonResponse.Data as List<ViewModels.OccupancyForPython>;
                        }

                        if (pythonPostCountResultList != null && pythonPostCountResultList.Count > 0)
                        {
                            pythonPostCountResultList.ForEach(x =>
                            {
                                var data = oriOccupancyData.FirstOrDefault(y => ConvertToTimestamp(y.ValueDateTime) == x.Timestamp);
                                if (data != null)
                                {
                                    data.PlcountOccupancy = (int)x.Occupancy;
                                    UpdatedResultList.Add(data);
                                }
                            });

                            if (UpdatedResultList.Count() > 0)
                            {
                                // Area rows are saved through the query service's area update
                                // method.
                                queryDataService.FfAreaMinuteOccupancyValueUpdateRange(UpdatedResultList);
                            }

                            Utility.WriteLogs("Processed : " + (++processedCount).ToString() + " at " + DateTime.UtcNow.ToString("yyyy-MM-dd hh:mm") + " (" + oriOccupancyData.Key.ToString() + ")", "MiscLogs\\PLTempLogging\\", "Processed.log", true);
                        }
                    }
                    catch (Exception ex)
                    {
                        // The log label reads "Branch", but the key printed is the area id.
                        Utility.WriteLogs(DateTime.UtcNow.ToString("yyyy-MM-dd hh:mm") + " on (" + (++processedCount).ToString() + ") Branch: " + oriOccupancyData.Key.ToString() + "\n" + Utility.ProcessExceptionDetails(ex), "MiscLogs\\PLTempLogging\\", "Processed.log", true);
                    }
                });
            }
            catch (Exception ex)
            {
                return ResponseVM.CreateFail(Utility.ProcessExceptionDetails(ex)).ToJsonResult();
            }

            // This endpoint returns after the group loop with no heartbeat call.
            return ResponseVM.CreateSuccess("").ToJsonResult();
        }

        /// <summary>
        /// This function process PL count occupancy data for the latest minute in phython API
        /// </summary>
        [HttpGet]
        public JsonResult ProcessBranchStaffOccupancyPLCount(long branchId = 0, DateTime? selectedDateTime = null)
        {
            // Same window rules; the difference is that site selection, loading and saving use
            // short-lived contexts created here instead of the services.
            var utcCurrentDatetime = DateTime.UtcNow; // get current utc datetime
            var utcEndOfLastHour = utcCurrentDatetime.GetEndOfLastHourDateTime(); // get the current hour and -1, cut off all the minutes

            var selectedEndTime = utcEndOfLastHour;
            if (selectedDateTime != null)
            {
                selectedEndTime = selectedDateTime.GetEndOfDayDateTime();
            }

            List<Ffbranches> branches = new List<Ffbranches>();
            List<FfbranchOperatingHours> operatingHours = new List<FfbranchOperatingHours>();
            List<FfbranchMinuteStaffOccupancyValues> allOccupancyData = new List<FfbranchMinuteStaffOccupancyValues>();
            List<FfbranchMinuteStaffOccupancyValues> occupancyData = new List<FfbranchMinuteStaffOccupancyValues>();

            Dictionary<long, DateTime> branchLastHourDate = new Dictionary<long, DateTime>();
            Dictionary<long, List<FfbranchOperatingHours>> branchOperatingHourList = new Dictionary<long, List<FfbranchOperatingHours>>(); // each branch operating hour using the local date time

            List<long> bids = new List<long>();

            try
            {
                // The first context is disposed after selection, so entities loaded here are used
                // detached afterwards.
                using (var context = new RetailCamControlPanelContext())
                {
                    // Branch selection order: an explicit branchId wins, then a selected date,
                    // then every branch that has any staff row with PlcountOccupancy equal to 0.
                    if(branchId != 0)
                    {
                        bids = new List<long> { branchId };
                    }
                    else if (selectedDateTime != null)
                    {
                        // This path matches ValueTimestamp exactly against selectedDateTime, while
                        // the later data load filters on ValueDateTime.
                        bids = context.FfbranchMinuteStaffOccupancyValues.Where(w => w.ValueTimestamp == selectedDateTime.Value).Select(s => s.BranchId).Distinct().ToList();
                    }
                    else
                    {
                        // Suppose to be get the lastest in LocalDateTime
                        bids = context.FfbranchMinuteStaffOccupancyValues.Where(w => w.PlcountOccupancy == 0).Select(s => s.BranchId).Distinct().ToList();
                    }

                    // Branches whose Timezone contains "tmz" are excluded, and bids is reset to
                    // the branches that remain.
                    branches = context.Ffbranches.Where(w => bids.Contains(w.Id) && !w.Timezone.Contains("tmz")).ToList();
                    bids = branches.Select(s => s.Id).ToList();

                    operatingHours = context.FfbranchOperatingHours.Where(w => bids.Contains(w.BranchId)).ToList();
                }

                // Unlike the branch and area endpoints, there is no hour-23 check. Every selected
                // branch is kept with its local last-hour end and that weekday's hours.
                branches.ForEach(s =>
                {
                        var LastHourTime = DateTime.UtcNow;
                        if (selectedDateTime == null)
                        {
                            LastHourTime = Utility.GetLocalDateTime(utcEndOfLastHour, s.Timezone);
                        }
                        else
                        {
                            // With a selected date, every branch uses the same end time, with no
                            // timezone conversion.
                            LastHourTime = selectedEndTime; // Just take the greatest date time in the same day
                        }

                        // suppose each branch operation hour process no need to fulfill 24 hours
                        branchLastHourDate.Add(s.Id, LastHourTime);
                        // Because every branch gets an entry, the lookup by branch id in the
                        // filtering loop below always finds a list.
                        branchOperatingHourList.Add(s.Id, operatingHours.Where(w => w.BranchId == s.Id && w.Day == (int)LastHourTime.DayOfWeek).ToList());
                });

                bids = branchLastHourDate.Keys.ToList();
                
                // A second context loads the minute rows after the first has been disposed.
                using (var context = new RetailCamControlPanelContext())
                {
                    if (selectedDateTime != null)
                    {
                        // With a selected date, rows from selectedDateTime through that day's end
                        // are loaded for all branches.
                        allOccupancyData = context.FfbranchMinuteStaffOccupancyValues.Where(w => bids.Contains(w.BranchId) && w.ValueDateTime >= selectedDateTime && w.ValueDateTime <= selectedEndTime).ToList();
                    }
                    else
                    {
                        if(branchLastHourDate.Count > 0)
                        {
                            // Without a date, one query covers all branches: from midnight of the
                            // earliest local last-hour date to the latest local last-hour end. For
                            // example, if branch A's end is on day D and branch B's is on day D+1,
                            // the query spans from midnight of D through B's end. The per-branch
                            // date test below narrows it again. The Count check avoids Min and Max
                            // throwing on an empty map.
                            allOccupancyData = context.FfbranchMinuteStaffOccupancyValues.Where(w => bids.Contains(w.BranchId) && w.ValueDateTime >= branchLastHourDate.Values.Min().Date && w.ValueDateTime <= branchLastHourDate.Values.Max()).ToList();
                        }
                    }
                }

                branches = branches.Where(w => bids.Contains(w.Id)).ToList();
                branches.ForEach(branch =>
                {
                    // Each operating-hour row for the branch's weekday adds its matching minutes,
                    // so several rows on one day add several slices.
                    branchOperatingHourList[branch.Id].ForEach(s =>
                    {
                        // A row is kept when it is on the branch's local date, at or after the
                        // start hh:mm, and before the end hour or within the end hour up to its
                        // minute. For start 09:30 and end 18:15: 09:29 is out, 09:30 is in, 18:15
                        // is in, 18:16 is out. An end of 18:00 keeps 17:59 but not 18:00, because
                        // a zero end minute admits nothing in hour 18.
                        var data = allOccupancyData.Where(w => w.BranchId == branch.Id &&
                                                                w.ValueDateTime.Date == branchLastHourDate[branch.Id].Date &&
                                                                !(w.ValueDateTime.Hour <= s.StartTime.Hour && (w.ValueDateTime.Hour < s.StartTime.Hour || w.ValueDateTime.Minute < s.StartTime.Minute)) &&
                                                                (w.ValueDateTime.Hour < s.EndTime.Hour || (w.ValueDateTime.Hour == s.EndTime.Hour && s.EndTime.Minute != 0 && w.ValueDateTime.Minute <= s.EndTime.Minute))).ToList();
                        occupancyData.AddRange(data);
                    });
                });

                

                // Groups the filtered staff rows per branch for one Python call each.
                var groupOccupancyData = occupancyData.GroupBy(x => x.BranchId).ToList();

                // Same per-group Python round trip as above, except that failures are not logged.
                groupOccupancyData.ForEach(async oriOccupancyData =>
                {
                    try
                    {
                        List<ViewModels.OccupancyForPython> occupancyList = new List<ViewModels.OccupancyForPython>();
                        List<FfbranchMinuteStaffOccupancyValues> UpdatedResultList = new List<FfbranchMinuteStaffOccupancyValues>();
                        List<ViewModels.OccupancyForPython> pythonPostCountResultList = new List<ViewModels.OccupancyForPython>();

                        occupancyList = oriOccupancyData.Select(s => new ViewModels.OccupancyForPython() { Timestamp = ConvertToTimestamp(s.ValueDateTime), Occupancy = s.PreCountOccupancy }).ToList();

                        var pythonResponse = new ApiResponse();
                        var taskPythonProcessingForLiveOccupancy = processManagerService.PythonProcessingForLiveOccupancy(occupancyList, oriOccupancyData.Key);

                        pythonResponse = await taskPythonProcessingForLiveOccupancy;
                        if (pythonResponse.Status == Convert.ToInt32(HttpStatusCode.OK))
                        {
                            pythonPostCountResultList = pythonResponse.Data as List<ViewModels.OccupancyForPython>;
                        }

                        if (pythonPostCountResultList != null && pythonPostCountResultList.Count > 0)
                        {
                            pythonPostCountResultList.ForEach(x =>
                            {
                                var data = oriOccupancyData.FirstOrDefault(y => ConvertToTimestamp(y.ValueDateTime) == x.Timestamp);
                                if (data != null)
                                {
                                    data.PlcountOccupancy = (int)x.Occupancy;
                                    UpdatedResultList.Add(data);
                                }
                            });

                            // Each group saves with its own new context, so groups never share
                            // tracked entities.
                            using (var context = new RetailCamControlPanelContext())
                            {
                                // UpdateRange runs even when no timestamp matched; the list is
                                // then empty.
                                context.FfbranchMinuteStaffOccupancyValues.UpdateRange(UpdatedResultList);
                                context.SaveChanges();
                            }
                        }

                    }
                    catch (Exception ex)
                    {

                    }
                });

                // Heartbeat for this service name, with the same consequence on failure as in the
                // branch endpoint.
                using (WebClient client = new WebClient())
                {
                    var HeartBeatApi = Utility.GetRetailCamModuleURL() + "api/action/SendHeartBeatToDB?ServiceName=ProcessBranchStaffOccupancyPLCount";
                    client.DownloadString(HeartBeatApi);
                }
            }
            catch (Exception ex)
            {
                // This endpoint returns only the exception message, not the formatted details.
                return ResponseVM.CreateFail(ex.Message).ToJsonResult();
            }

            return ResponseVM.CreateSuccess("").ToJsonResult();
        }

        #endregion Processing

        #region Python Running

        /// <summary>
        /// Runs a health-check analysis on minute occupancy per area or branch using
        /// occupancy_health_check.py, then inserts new issues or updates known ones in
        /// SiteHealthChecks.
        /// </summary>
        [HttpGet]
        public JsonResult ProcessMetricHealthCheckData(MetricCode metricCode, DataRetrievalLevel type, long typeId = 0, DateTime? selectedDateTime = null)
        {
            // processName and pythonFileName are passed unchanged to PythonAnalyzeData for every
            // site.
            string processName = "SiteHealthCheck";
            string pythonFileName = "occupancy_health_check.py";

            var utcCurrentDatetime = DateTime.UtcNow; // get current utc datetime
            var utcEndOfLastHour = utcCurrentDatetime.GetEndOfLastHourDateTime(); // get the current hour and -1, cut off all the minutes

            // As in the other processors, this becomes the selected day's end when a date is
            // given.
            var selectedEndTime = utcEndOfLastHour;

            List<long> typeIds = new List<long>();
            List<long> branchIds = new List<long>();
            List<SiteInfoVM> siteInfos = new List<SiteInfoVM>();
            List<FfbranchOperatingHours> branchOperatingHours = new List<FfbranchOperatingHours>();
            List<PythonAnalysisInputVM> request = new List<PythonAnalysisInputVM>();
            List<VisitorCapacities> visitorCapacities = new List<VisitorCapacities>();

            try
            {
                if (selectedDateTime != null)
                {
                    selectedEndTime = selectedDateTime.GetEndOfDayDateTime();
                }

                // An explicit typeId skips the lookup. Otherwise the service lists the ids for
                // this metric and level that fall between the start of the relevant day and
                // selectedEndTime.
                if (typeId != 0)
                {
                    typeIds.Add(typeId);
                }
                else
                {
                    // In automatic mode the lookup starts at the start of the day that contains
                    // the UTC last-hour end.
                    typeIds = dataRetrieverService.getRetrievalIdList(metricCode, type, selectedDateTime == null ? utcEndOfLastHour.GetStartOfDayDateTime() : selectedDateTime.Value, selectedEndTime);
                }

                // Builds one SiteInfoVM per qualifying area or branch, holding its ids, its local
                // last-hour end and that weekday's operating hours. Levels other than Area and
                // Branch add nothing.
                switch (type)
                {
                    // This processing function is for each area
                    case DataRetrievalLevel.Area:
                        // Areas are matched by id, and their branch ids are collected to load
                        // operating hours in one query.
                        var areas = queryDataService.GetFfareasWhere(w => typeIds.Contains(w.Id)).ToList();
                        branchIds = areas.Select(s => s.BranchId).Distinct().ToList();
                        branchOperatingHours = queryDataService.GetFfbranchOperatingHoursWhere(w => branchIds.Contains(w.BranchId));

                        areas.ForEach(a =>
                        {
                            // Reads the timezone through the Branch navigation property; areas
                            // whose branch timezone contains "tmz" are skipped.
                            if (!a.Branch.Timezone.Contains("tmz"))
                            {
                                SiteInfoVM si = new SiteInfoVM();
                                si.Type = type;
                                si.CompanyId = a.Branch.CompanyId;
                                si.BranchId = a.BranchId;
                                si.AreaId = a.Id;
                                // Local time is computed only in automatic mode; a selected date's
                                // end is used as is.
                                si.LocalLastHourEndTime = (selectedDateTime == null) ? Utility.GetLocalDateTime(selectedEndTime, a.Branch.Timezone) : selectedEndTime;
                                // Operating hours are the parent branch's rows for the local
                                // weekday.
                                si.OperatingHours = branchOperatingHours.Where(w => w.BranchId == a.BranchId && w.Day == (int)si.LocalLastHourEndTime.DayOfWeek).ToList();

                                // In automatic mode a site qualifies only if its local last-hour
                                // end falls inside at least one operating-hour row. The break
                                // keeps each site from being added twice.
                                if (selectedDateTime == null)
                                {
                                    foreach (var operatingHour in si.OperatingHours)
                                    {
                                        // An end hour earlier than the start hour is treated as a
                                        // period that crosses midnight.
                                        if (operatingHour.EndTime.Hour < operatingHour.StartTime.Hour)
                                        {
                                            // For an overnight row from 20 to 2, local hours 23
                                            // and 1 qualify and hour 10 does not.
                                            if ((si.LocalLastHourEndTime.Hour >= operatingHour.StartTime.Hour || si.LocalLastHourEndTime.Hour <= operatingHour.EndTime.Hour) == true)
                                            {
                                                siteInfos.Add(si);
                                                break;
                                            }
                                        }
                                        else
                                        {
                                            // For a same-day row from 9 to 18, both ends count:
                                            // hour 18 qualifies and hour 19 does not. Only hours
                                            // are compared, so the minutes of the row are ignored
                                            // here.
                                            if ((si.LocalLastHourEndTime.Hour >= operatingHour.StartTime.Hour && si.LocalLastHourEndTime.Hour <= operatingHour.EndTime.Hour) == true)
                                            {
                                                siteInfos.Add(si);
                                                break;
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // With a selected date, every non-"tmz" site is kept
                                    // regardless of operating hours.
                                    siteInfos.Add(si);
                                }
                            }
                        });

                        break;

                    // This processing function is for each branch
                    case DataRetrievalLevel.Branch:
                        // Same construction as the area case, with the branch as the site and no
                        // area id.
                        var branches = queryDataService.GetFfbranchesWhere(w => typeIds.Contains(w.Id)).ToList();
                        branchIds = branches.Select(s => s.Id).ToList();
                        branchOperatingHours = queryDataService.GetFfbranchOperatingHoursWhere(w => branchIds.Contains(w.BranchId));

                        branches.ForEach(b =>
                        {
                            if (!b.Timezone.Contains("tmz"))
                            {
                                SiteInfoVM si = new SiteInfoVM();
                                si.Type = type;
                                si.CompanyId = b.CompanyId;
                                si.BranchId = b.Id;
                                // Converts with the branch's own timezone in automatic mode.
                                si.LocalLastHourEndTime = (selectedDateTime == null) ? Utility.GetLocalDateTime(selectedEndTime, b.Timezone) : selectedEndTime;
                                si.OperatingHours = branchOperatingHours.Where(w => w.BranchId == b.Id && w.Day == (int)si.LocalLastHourEndTime.DayOfWeek).ToList();

                                if (selectedDateTime == null)
                                {
                                    foreach (var operatingHour in si.OperatingHours)
                                    {
                                        if (operatingHour.EndTime.Hour < operatingHour.StartTime.Hour)
                                        {
                                            if ((si.LocalLastHourEndTime.Hour >= operatingHour.StartTime.Hour || si.LocalLastHourEndTime.Hour <= operatingHour.EndTime.Hour) == true)
                                            {
                                                siteInfos.Add(si);
                                                break;
                                            }
                                        }
                                        else
                                        {
                                            if ((si.LocalLastHourEndTime.Hour >= operatingHour.StartTime.Hour && si.LocalLastHourEndTime.Hour <= operatingHour.EndTime.Hour) == true)
                                            {
                                                siteInfos.Add(si);
                                                break;
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    siteInfos.Add(si);
                                }

                            }
                        });

                        break;
                }

                // These bound the shared data query. Min and Max throw InvalidOperationException
                // when no site qualified, and the outer catch turns that into a fail response.
                var minLocalTime = siteInfos.Min(s => s.LocalLastHourEndTime);
                var maxLocalTime = siteInfos.Max(s => s.LocalLastHourEndTime);

                switch (type)
                {
                    case DataRetrievalLevel.Area:
                        var allAreaOccupancyData = new List<FfareaMinuteOccupancyValues>();
                        var filteredAreaOccupancyData = new List<FfareaMinuteOccupancyValues>();

                        // typeIds is replaced by the ids of qualifying sites, so capacities and
                        // data are loaded only for them.
                        typeIds = siteInfos.Select(s => s.AreaId).ToList();
                        // Capacity rows are matched by TypeId and by the level stored as int in
                        // Type.
                        visitorCapacities = queryDataService.GetVisitorCapacitiesWhere(w => typeIds.Contains(w.TypeId) && w.Type == (int)type);

                        // Considering maybe will put a specific to get the data
                        if (selectedDateTime != null)
                        {
                            allAreaOccupancyData = queryDataService.GetFfareaMinuteOccupancyValuesWhere(w => typeIds.Contains(w.AreaId) && w.ValueDateTime >= selectedDateTime && w.ValueDateTime <= selectedEndTime).ToList();
                        }
                        else
                        {
                            // The automatic window starts at midnight of the earliest local end
                            // and stops at the latest local end, so ValueDateTime is compared
                            // against local times.
                            allAreaOccupancyData = queryDataService.GetFfareaMinuteOccupancyValuesWhere(w => typeIds.Contains(w.AreaId) && w.ValueDateTime >= minLocalTime.GetStartOfDayDateTime() && w.ValueDateTime <= maxLocalTime).ToList();
                        }

                        siteInfos.ForEach(x =>
                        {
                            x.OperatingHours.ForEach(y =>
                            {
                                // Keeps a site's rows on its local date, no later than its local
                                // last-hour end, and inside each operating-hour row by the same
                                // hh:mm rules as the staff filter. Each slice is sorted by
                                // ValueDateTime before it is appended.
                                filteredAreaOccupancyData.AddRange(allAreaOccupancyData
                                                            .Where(w => w.AreaId == x.AreaId && w.ValueDateTime.Date == x.LocalLastHourEndTime.Date && w.ValueDateTime <= x.LocalLastHourEndTime &&
                                                                        !(w.ValueDateTime.Hour <= y.StartTime.Hour && (w.ValueDateTime.Hour < y.StartTime.Hour || w.ValueDateTime.Minute < y.StartTime.Minute)) &&
                                                                        (w.ValueDateTime.Hour < y.EndTime.Hour || (w.ValueDateTime.Hour == y.EndTime.Hour && y.EndTime.Minute != 0 && w.ValueDateTime.Minute <= y.EndTime.Minute)))
                                                            .ToList().OrderBy(o => o.ValueDateTime));
                            });
                        });

                        // select * under a specific date time, use group by for each areaid
                        var filteredAreaOccupancyDataGroup = filteredAreaOccupancyData.GroupBy(x => new { TypeId = x.AreaId, Type = type }).ToList();

                        // One analysis request per area, carrying its minute rows, its operating
                        // hours and its live thresholds. Find always succeeds here, because every
                        // grouped area came from siteInfos.
                        request = filteredAreaOccupancyDataGroup.Select(s => new PythonAnalysisInputVM
                        {
                            TypeId = s.Key.TypeId.ToString(),
                            Type = type,
                            MetricCode = metricCode.GetEnumName(),
                            Data = s.Select(data => new PythonAnalysisDataVM
                            {
                                ValueDateTime = data.ValueDateTime,
                                Occupancy = data.Occupancy,
                                PreCountOccupancy = data.PreCountOccupancy,
                            }).ToList(),
                            Configuration = new SpaceOccupancyConfigurationVM()
                            {
                                OperatingHours = siteInfos.Find(w => w.AreaId.ToString().Equals(s.Key.TypeId.ToString())).OperatingHours.Select(g => new OperatingHourVM() { StartTime = g.StartTime, EndTime = g.EndTime, Day = g.Day, isDayOff = g.IsDayOff }).ToList(),
                                Threshold = new ThresholdVM()
                                {
                                    Threshold1 = visitorCapacities.FirstOrDefault(w => w.Type == (int)type && w.TypeId.ToString().Equals(s.Key.TypeId.ToString()))?.LiveThreshold1 ?? 0,
                                    Threshold2 = visitorCapacities.FirstOrDefault(w => w.Type == (int)type && w.TypeId.ToString().Equals(s.Key.TypeId.ToString()))?.LiveThreshold2 ?? 0
                                }
                            }
                        }).ToList();

                        break;
                    // Same assembly as the area case, keyed by branch id.
                    case DataRetrievalLevel.Branch:
                        var allBranchOccupancyData = new List<FfbranchMinuteOccupancyValues>();
                        var filteredBranchOccupancyData = new List<FfbranchMinuteOccupancyValues>();

                        typeIds = siteInfos.Select(s => s.BranchId).ToList();
                        visitorCapacities = queryDataService.GetVisitorCapacitiesWhere(w => typeIds.Contains(w.TypeId) && w.Type == (int)type);

                        // Considering maybe will put a specific to get the data
                        if (selectedDateTime != null)
                        {
                            allBranchOccupancyData = queryDataService.GetFfbranchMinuteOccupancyValuesWhere(w => typeIds.Contains(w.BranchId) && w.ValueDateTime >= selectedDateTime && w.ValueDateTime <= selectedEndTime).ToList();
                        }
                        else
                        {
                            allBranchOccupancyData = queryDataService.GetFfbranchMinuteOccupancyValuesWhere(w => typeIds.Contains(w.BranchId) && w.ValueDateTime >= minLocalTime.GetStartOfDayDateTime() && w.ValueDateTime <= maxLocalTime).ToList();
                        }

                        siteInfos.ForEach(x =>
                        {
                            x.OperatingHours.ForEach(y =>
                            {
                                // Same window and operating-hour tests as the area filter, applied
                                // to branch minute rows.
                                filteredBranchOccupancyData.AddRange(allBranchOccupancyData
                                                            .Where(w => w.BranchId == x.BranchId && w.ValueDateTime <= x.LocalLastHourEndTime && w.ValueDateTime.Date == x.LocalLastHourEndTime.Date &&
                                                                        !(w.ValueDateTime.Hour <= y.StartTime.Hour && (w.ValueDateTime.Hour < y.StartTime.Hour || w.ValueDateTime.Minute < y.StartTime.Minute)) &&
                                                                        (w.ValueDateTime.Hour < y.EndTime.Hour || (w.ValueDateTime.Hour == y.EndTime.Hour && y.EndTime.Minute != 0 && w.ValueDateTime.Minute <= y.EndTime.Minute)))
                                                            .ToList().OrderBy(o => o.ValueDateTime));
                            });
                        });

                        // select * under a specific date time, use group by for each branchid
                        var filteredBranchOccupancyDataGroup = filteredBranchOccupancyData.GroupBy(x => new { TypeId = x.BranchId, Type = type }).ToList();

                        // Thresholds default to 0 when no capacity row exists for the branch; the
                        // first match supplies both values.
                        request = filteredBranchOccupancyDataGroup.Select(s => new PythonAnalysisInputVM
                        {
                            TypeId = s.Key.TypeId.ToString(),
                            Type = type,
                            MetricCode = metricCode.GetEnumName(),
                            Data = s.Select(data => new PythonAnalysisDataVM
                            {
                                ValueDateTime = data.ValueDateTime,
                                Occupancy = data.Occupancy,
                                PreCountOccupancy = data.PreCountOccupancy,
                            }).ToList(),
                            Configuration = new SpaceOccupancyConfigurationVM()
                            {
                                OperatingHours = siteInfos.Where(w => w.BranchId.ToString().Equals(s.Key.TypeId.ToString())).FirstOrDefault().OperatingHours.Select(g => new OperatingHourVM() { StartTime = g.StartTime, EndTime = g.EndTime, Day = g.Day, isDayOff = g.IsDayOff }).ToList(),
                                Threshold = new ThresholdVM()
                                {
                                    Threshold1 = visitorCapacities.FirstOrDefault(w => w.Type == (int)type && w.TypeId.ToString().Equals(s.Key.TypeId.ToString()))?.LiveThreshold1 ?? 0,
                                    Threshold2 = visitorCapacities.FirstOrDefault(w => w.Type == (int)type && w.TypeId.ToString().Equals(s.Key.TypeId.ToString()))?.LiveThreshold2 ?? 0
                                }
                            }
                        }).ToList();

                        break;
                }

                // Each request is analysed in its own try, so one site's failure does not stop the
                // others, and those failures are not logged.
                request.ForEach(async siteOccupancyData =>
                {
                    // The second argument to PythonAnalyzeData is always a branch id: the parent
                    // branch for an area, or the branch itself.
                    string tempString = "";
                    switch (type)
                    {
                        case DataRetrievalLevel.Area:
                            tempString = siteInfos.Find(w => w.AreaId.ToString().Equals(siteOccupancyData.TypeId)).BranchId.ToString();
                            break;
                        case DataRetrievalLevel.Branch:
                            tempString = siteOccupancyData.TypeId;
                            break;
                    }

                    try
                    {
                        // Analysis data in python (use for generate report)
                        var response = new ApiResponse();
                        PythonSiteHealthCheckResponse responseObj = new PythonSiteHealthCheckResponse();
                        // The awaited result is cast to ApiResponse; if the cast gives null,
                        // reading Status throws and this site is skipped by the catch.
                        var monthly = await processManagerService.PythonAnalyzeData(siteOccupancyData, tempString, processName, pythonFileName);
                        response = monthly as ApiResponse;

                        // Only a status of 200 with a PythonSiteHealthCheckResponse payload leads
                        // to database writes.
                        if (response.Status == Convert.ToInt32(HttpStatusCode.OK))
                        {
                            responseObj = response.Data as PythonSiteHealthCheckResponse;
                        }

                        if (responseObj != null && responseObj.Result != null && responseObj.Result.Count > 0)
                        {
                            var analyzeTime = DateTime.UtcNow;

                            // The start times of the returned issues are used to load matching
                            // stored issues in a single query.
                            List<DateTime> issueTime = responseObj.Result.Select(s => s.StartDateTime).Where(w => !w.IsNullOrEmpty()).ToList();

                            List<SiteHealthChecks> newIssue = new List<SiteHealthChecks>();
                            List<SiteHealthChecks> updateIssue = new List<SiteHealthChecks>();

                            // Known issues must match level, type id, metric code and one of the
                            // returned start times; TypeId is compared as a string.
                            List<SiteHealthChecks> knownIssue = queryDataService.GetSiteHealthCheckWhere(w => w.Type == (int)siteOccupancyData.Type && w.TypeId == siteOccupancyData.TypeId && w.MetricCode == metricCode.GetEnumName() && issueTime.Contains(w.EventOccuredDateTime)).ToList();
                            responseObj.Result.ForEach(x =>
                            {
                                // Within those, an issue is the same one when AnalyzeType and
                                // start time both match.
                                var enity = knownIssue.Where(w => w.AnalyzeType == (int)x.AnalyzeType && w.EventOccuredDateTime == x.StartDateTime).FirstOrDefault();
                                if (enity != null)
                                {
                                    // Update known issue
                                    enity.AnalyzeDateTime = analyzeTime;
                                    // A positive stored score keeps the larger value, and
                                    // otherwise the smaller. For example, stored 0.4 and new 0.7
                                    // gives 0.7; stored -0.3 and new -0.5 gives -0.5; stored 0 and
                                    // new 5 keeps 0.
                                    enity.Score = (enity.Score > 0) ? ((x.Score > enity.Score) ? x.Score : enity.Score) : ((x.Score < enity.Score) ? x.Score : enity.Score);
                                    // A null end from Python leaves the stored end time unchanged,
                                    // so an event that was already closed stays closed.
                                    if (x.EndDateTime != null)
                                    {
                                        enity.EventEndDateTime = x.EndDateTime;
                                    }
                                    updateIssue.Add(enity);
                                }
                                else
                                {
                                    // New issues record the metric code, analysis type, score,
                                    // start and end, and share one AnalyzeDateTime per site.
                                    enity = new SiteHealthChecks();
                                    enity.Type = (int)siteOccupancyData.Type;
                                    enity.TypeId = siteOccupancyData.TypeId;
                                    enity.MetricCode = metricCode.GetEnumName();
                                    enity.AnalyzeType = (int)x.AnalyzeType;
                                    enity.Score = x.Score;
                                    enity.EventOccuredDateTime = x.StartDateTime;
                                    enity.EventEndDateTime = x.EndDateTime;
                                    enity.AnalyzeDateTime = analyzeTime;

                                    newIssue.Add(enity);
                                }
                            });

                            // Inserts and updates are sent as separate batches, and each is
                            // skipped when empty.
                            if (newIssue.Count > 0)
                            {
                                queryDataService.SiteHealthCheckAddRange(newIssue);
                            }
                            if (updateIssue.Count > 0)
                            {
                                queryDataService.SiteHealthCheckUpdateRange(updateIssue);
                            }
                        }


                    }
                    catch (Exception ex)
                    {

                    }
                });
            }
            catch (Exception ex)
            {
                // Failures before the per-site loop, including an empty siteInfos, return the
                // exception message.
                return ResponseVM.CreateFail(ex.Message).ToJsonResult();
            }

            return ResponseVM.CreateSuccess("").ToJsonResult();
        }

        #endregion Python Running


        #region Pinot

        /// <summary>
        /// Calls the Pinot processing once per posted item and reshapes each result into one entry
        /// per PropertyName.
        /// </summary>
        [HttpPost]
        public JsonResult PullDataFromPinot(List<DataRetrieverTypeVM> dataToObtains)
        {
            // Each call receives an empty string as its second argument; the outer list keeps the
            // order of the inputs.
            var result = dataToObtains.Select(s => processManagerService.PythonProcessingFromPinot(s, "")).ToList();
            // Per property, Value collects every value in order, while thresholds, graph bounds
            // and LastOccuredTime come from the first item. Missing numbers default to 0, and a
            // missing time becomes 1900-01-01 before ToNewDateTimeUTCKind is applied.
            var resultList = result.Select(s => s.GroupBy(x => x.PropertyName).Select(x => new { x.Key, Value = x.Select(y => y.Value), Threshold1 = x.FirstOrDefault()?.Threshold1 ?? 0, Threshold2 = x.FirstOrDefault()?.Threshold2 ?? 0, GraphMaxValue = x.FirstOrDefault()?.GraphMaxValue ?? 0, GraphMinValue = x.FirstOrDefault()?.GraphMinValue ?? 0, LastOccuredTime = (x.FirstOrDefault()?.ValueDateTime ?? new DateTime(1900, 1, 1)).ToNewDateTimeUTCKind() }).ToList()).ToList();

            return resultList.ToJsonResult();
        }

        #endregion Pinot

        #region Bus 

        /// <summary>
        /// Returns merged counting and GPS values per branch code and local time, limited to
        /// branches of the company in the request's access token.
        /// </summary>
        [HttpPost]
        public JsonResult GetBusCountingData(BusDataInput busInput)
        {
            // The company comes from decrypting the AccessToken and AToken headers; it is used
            // below to restrict which branches can be returned.
            var AccessToken = Utility.DecryptHexAccessToken(Request.Headers["AccessToken"], Request.Headers["AToken"], "");

            // Branch codes are turned into branch ids only when the caller sent codes and no ids.
            if (busInput.TypeCode.Count() > 0 && busInput.TypeIds.Count() == 0)
            {
                busInput.TypeIds = queryDataService.GetFfbranchesWhere(w => busInput.TypeCode.Contains(w.BranchCode)).Select(s => s.Id.ToString()).ToList();
            }

            Dictionary<string, string> branchidcode = new Dictionary<string, string>();

            // Maps every branch id of the token's company, as a string, to its BranchCode; this
            // map also labels the output rows.
            branchidcode = queryDataService.GetFfbranchesWhere(w => w.CompanyId == AccessToken.CompanyID).ToDictionary(x => x.Id.ToString(), x => x.BranchCode);
            // Keeps only the requested ids that belong to the company, ordered as in the company's
            // branch map. Ids from other companies are silently removed.
            busInput.TypeIds = branchidcode.Keys.ToList().Where(w=>busInput.TypeIds.Contains(w)).ToList();

            // The Bus level also asks for GPS01 and GPS02, so rows get latitude and longitude as
            // well as counts.
            if (busInput.Type == DataRetrievalLevel.Bus)
            {
                busInput.Metric.Add("GPS01");
                busInput.Metric.Add("GPS02");
            }

            List<DataRetrieverInputVM> DataToObtain = new List<DataRetrieverInputVM>();

            // One retrieval input per metric, built from the same bus input.
            foreach(var metric in busInput.Metric)
            {
                DataToObtain.Add(Utility.ConvertToDataRetrieverTypeVM(busInput, metric));
            }
            // The second argument is passed as false. Results come back in a dictionary keyed by
            // metric code.
            var objectData = dataObjectService.GetFromDataObject(DataToObtain, false);

            Dictionary<string, List<DataObjectVM>> DataList = objectData.Data;
            List<BusDataOutput> outputList = new List<BusDataOutput>();

            // DataList[x] throws KeyNotFoundException for a metric with no entry. Because this
            // endpoint has no try, the exception leaves the action.
            busInput.Metric.ForEach(x =>
            {
                DataList[x].ForEach(y =>
                {
                    // Rows are merged on local time plus branch code. A TypeId outside the company
                    // map makes the indexer throw.
                    BusDataOutput data = outputList.Find(w => w.LocalDateTime == y.ValueDateTime && w.BranchCode == branchidcode[y.TypeId]);
                    // FindIndex compares references, so it finds the row just returned by Find, or
                    // gives -1 when Find returned null.
                    int index = outputList.FindIndex(f => f == data);

                    // Starts a new output row when no row exists yet for this time and branch.
                    if (data.IsNullOrEmpty())
                    {
                        data = new BusDataOutput();
                        data.LocalDateTime = y.ValueDateTime;
                        data.BranchCode = branchidcode[y.TypeId];
                    }

                    // Each metric fills one field. For example, FC01 with 12 and FC02 with 9 at
                    // the same time for branch code A1 become one row with ValueIn 12 and ValueOut
                    // 9. Counts are cast to int, and unknown metric codes change nothing.
                    switch (x)
                    {
                        case "FC01":
                            data.ValueIn = (int)y.Value;
                            break;
                        case "FC02":
                            data.ValueOut = (int)y.Value;
                            break;
                        case "GPS01":
                            data.Lat = y.Value;
                            break;
                        case "GPS02":
                            data.Long = y.Value;
                            break;
                    }

                    // New rows are appended; existing rows are written back at their index.
                    if (index == -1)
                    {
                        outputList.Add(data);
                    }
                    else
                    {
                        outputList[index] = data;
                    }
                });
            });

            // Rows appear in the order they were first created: by metric first, then by the order
            // of each metric's data.
            return outputList.ToJsonResult();
        }

        #endregion
    }
}
