/*
 * Holds the small state objects that DataRetrieverService hands to lambdas and helper methods;
 * each one carries captured values and a link to its parent scope. The scopes form a chain:
 * PR01Scope points to a DeviceHealthScope, which points to a QueryScope, whose OutputDataScope
 * owns the DataList of OutputData rows. Every Apply method upserts a row in that list keyed by
 * LocalDateTime and fills one PR field. The live-in and occupancy scopes filter counts to the
 * requested fill range and turn them into DataRetrieverDataObject values through the service's
 * helpers. SiteHealthCheckScope merges site health check JSON output into the store, and the bus
 * scopes hold predicates for matching trips, sites, stations, GPS points and counting data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using DataManagerAPI.ViewModels;
using DataManagerAPI.Databases.RetailCamControlPanel;
using DataManagerAPI.Helpers;
using DataManagerAPI.EnumItem;
using DataManagerAPI.Models;

namespace DataManagerAPI.Service
{
    public partial class DataRetrieverService
    {
        private sealed partial class OutputDataScope
        {
            /// <summary>
            /// Upserts the row for y.ValueDateTime and sets its PR01 to y.Total, leaving the row's
            /// other PR fields as they were. For example, with rows at 10:00 and 11:00, an output
            /// at 11:00 with Total 42 updates index 1, while an output at 12:00 appends a new row
            /// that has only PR01 set.
            /// </summary>
            internal void ApplyPR01(QueryOutput y)
            {
                var data = thisObject.DataList.Find(w => w.LocalDateTime == y.ValueDateTime);
                // Locates the same entry again so it can be written back at its position. When
                // Find returned null, this searches for a null element instead, which gives -1
                // when the list holds none and so sends a new row down the Add branch.
                var count = thisObject.DataList.FindIndex(f => f == data);
                if (data.IsNullOrEmpty())
                {
                    data = new OutputData();
                    data.LocalDateTime = y.ValueDateTime;
                }

                data.PR01 = y.Total;

                // A -1 index means no row existed for this time, so the new row goes at the end of
                // the list and list order follows arrival order, not time order.
                if (count == -1)
                {
                    thisObject.DataList.Add(data);
                }
                else
                {
                    thisObject.DataList[count] = data;
                }
            }

            /// <summary>
            /// Same upsert as ApplyPR01 but stores Total in PR04; the matching logic in these three
            /// methods must be kept in step.
            /// </summary>
            internal void ApplyPR04(QueryOutput y)
            {
                var data = thisObject.DataList.Find(w => w.LocalDateTime == y.ValueDateTime);
                var count = thisObject.DataList.FindIndex(f => f == data);
                if (data.IsNullOrEmpty())
                {
                    data = new OutputData();
                    data.LocalDateTime = y.ValueDateTime;
                }

                data.PR04 = y.Total;

                if (count == -1)
                {
                    thisObject.DataList.Add(data);
                }
                else
                {
                    thisObject.DataList[count] = data;
                }
            }

            /// <summary>
            /// Same upsert as ApplyPR01 but stores Total in PR05.
            /// </summary>
            internal void ApplyPR05(QueryOutput x)
            {
                var data = thisObject.DataList.Find(w => w.LocalDateTime == x.ValueDateTime);
                var count = thisObject.DataList.FindIndex(f => f == data);
                if (data.IsNullOrEmpty())
                {
                    data = new OutputData();
                    data.LocalDateTime = x.ValueDateTime;
                }

                data.PR05 = x.Total;

                if (count == -1)
                {
                    thisObject.DataList.Add(data);
                }
                else
                {
                    thisObject.DataList[count] = data;
                }
            }
        }

        /// <summary>
        /// Pairs the request input with the output scope whose DataList all the Apply methods fill.
        /// </summary>
        private sealed class QueryScope
        {
            public InputData Query;
            public OutputDataScope OutputScope;
        }

        /// <summary>
        /// Carries the thresholds and precomputed PR02, PR06 and PR07 result lists for one device
        /// health request; its Apply methods reach the shared DataList through
        /// QueryScope.OutputScope.thisObject.
        /// </summary>
        private sealed class DeviceHealthScope
        {
            public double? StorageThreshold;
            public double? RebootCountThreshold;
            public double? MemoryThreshold;
            public double? TemperatureThreshold;
            public List<PR02_Output> PR02Result;
            public DateTime UTC_Date_PR06;
            public List<PR06_Output> PR06_result;
            public DateTime UTC_Date;
            public List<PR07_Output> result;
            public QueryScope QueryScope;
            /// <summary>
            /// Wraps the issue type from Utility.ProcessDeviceIssueToIssueType in an anonymous
            /// object, passing the four nullable thresholds straight through so the utility decides
            /// how a missing threshold is treated.
            /// </summary>
            internal object ToIssueType(AllServerDeviceView g) => new { IssueType = Utility.ProcessDeviceIssueToIssueType(g, StorageThreshold, RebootCountThreshold, MemoryThreshold, TemperatureThreshold) };
            /// <summary>
            /// Only the time of y is used: y.Total is ignored and the row receives the whole
            /// PR02Result list, so PR02Result must be filled before this is called.
            /// </summary>
            internal void ApplyPR02(QueryOutput y)
            {
                var data = QueryScope.OutputScope.thisObject.DataList.Find(w => w.LocalDateTime == y.ValueDateTime);
                var count = QueryScope.OutputScope.thisObject.DataList.FindIndex(f => f == data);
                if (data.IsNullOrEmpty())
                {
                    data = new OutputData();
                    data.LocalDateTime = y.ValueDateTime;
                }

                data.PR02 = PR02Result;

                if (count == -1)
                {
                    QueryScope.OutputScope.thisObject.DataList.Add(data);
                }
                else
                {
                    QueryScope.OutputScope.thisObject.DataList[count] = data;
                }
            }

            /// <summary>
            /// Buckets a device by last heartbeat relative to UTC_Date_PR06: 1 when within 3 days,
            /// 2 when older than 3 but within 7 days, 3 when older than 7 days, and 0 when none of
            /// the comparisons hold. Example: 2 days before gives 1, exactly 7 days before gives 2
            /// (the lower bound is inclusive), and 8 days before gives 3.
            /// </summary>
            internal int ClassifyHeartBeat(AllServerDeviceView x) => x.LastHeartBeatDateTime >= UTC_Date_PR06.AddDays(-3) ? 1 : x.LastHeartBeatDateTime < UTC_Date_PR06.AddDays(-3) && x.LastHeartBeatDateTime >= UTC_Date_PR06.AddDays(-7) ? 2 : x.LastHeartBeatDateTime < UTC_Date_PR06.AddDays(-7) ? 3 : 0;
            /// <summary>
            /// Same expression as ClassifyHeartBeat; the three classifiers are identical, so a
            /// change to the day limits has to be made in all of them.
            /// </summary>
            internal int ClassifyHeartBeatForGroup(AllServerDeviceView x) => x.LastHeartBeatDateTime >= UTC_Date_PR06.AddDays(-3) ? 1 : x.LastHeartBeatDateTime < UTC_Date_PR06.AddDays(-3) && x.LastHeartBeatDateTime >= UTC_Date_PR06.AddDays(-7) ? 2 : x.LastHeartBeatDateTime < UTC_Date_PR06.AddDays(-7) ? 3 : 0;
            internal int ClassifyHeartBeatForResult(AllServerDeviceView x) => x.LastHeartBeatDateTime >= UTC_Date_PR06.AddDays(-3) ? 1 : x.LastHeartBeatDateTime < UTC_Date_PR06.AddDays(-3) && x.LastHeartBeatDateTime >= UTC_Date_PR06.AddDays(-7) ? 2 : x.LastHeartBeatDateTime < UTC_Date_PR06.AddDays(-7) ? 3 : 0;
            /// <summary>
            /// Attaches the precomputed PR06_result list to the row for x's time; x.Total is not
            /// used.
            /// </summary>
            internal void ApplyPR06(QueryOutput x)
            {
                var data = QueryScope.OutputScope.thisObject.DataList.Find(w => w.LocalDateTime == x.ValueDateTime);
                var count = QueryScope.OutputScope.thisObject.DataList.FindIndex(f => f == data);
                if (data.IsNullOrEmpty())
                {
                    data = new OutputData();
                    data.LocalDateTime = x.ValueDateTime;
                }

                data.PR06 = PR06_result;

                if (count == -1)
                {
                    QueryScope.OutputScope.thisObject.DataList.Add(data);
                }
                else
                {
                    QueryScope.OutputScope.thisObject.DataList[count] = data;
                }
            }

            /// <summary>
            /// Attaches the precomputed PR07 list held in result to the row for x's time, using the
            /// same find, create and write-back steps as the other Apply methods.
            /// </summary>
            internal void ApplyPR07(QueryOutput x)
            {
                var data = QueryScope.OutputScope.thisObject.DataList.Find(w => w.LocalDateTime == x.ValueDateTime);
                var count = QueryScope.OutputScope.thisObject.DataList.FindIndex(f => f == data);

                if (data.IsNullOrEmpty())
                {
                    data = new OutputData();
                    data.LocalDateTime = x.ValueDateTime;
                }
                data.PR07 = result;

                if (count == -1)
                {
                    QueryScope.OutputScope.thisObject.DataList.Add(data);
                }
                else
                {
                    QueryScope.OutputScope.thisObject.DataList[count] = data;
                }
            }
        }
        /// <summary>
        /// Adds the PR01 reference time on top of the device health scope, giving PR01 code access
        /// to the whole chain down to the output list.
        /// </summary>
        private sealed class PR01Scope
        {
            public DateTime UTC_Date_PR01;
            public DeviceHealthScope DeviceHealthScope;
        }
        private sealed class LiveInRetrievalScope<T>
        {
            public DataRetrieverTypeVM dataToObtain;
            public DataRetrieverService Service;
            public string typeId;
            /// <summary>
            /// Both ends of the fill range are inclusive, so counts stamped exactly at
            /// FillDataFromThisDate or FillDataTillThisDate are kept.
            /// </summary>
            internal bool IsInFillRange(LiveInCountVM w) => w.ValueDateTime >= dataToObtain.FillDataFromThisDate && w.ValueDateTime <= dataToObtain.FillDataTillThisDate;
            /// <summary>
            /// Delegates to the service's interval rounding, so the interval size comes from
            /// dataToObtain and not from this scope.
            /// </summary>
            internal DateTime ToIntervalDateTime(Models.DataRetrieverDataObject x) => Service.ProcessDateTimeToIntervalDateTime(dataToObtain, x.ValueDateTime);
        }
        private sealed class BranchLiveInScope<T>
        {
            public Ffbranches branch;
            public DateTime localStartTime;
            public int th1;
            public int th2;
            public int minValue;
            public int maxValue;
            public LiveInRetrievalScope<T> RetrievalScope;
            /// <summary>
            /// Builds a branch-level data object whose ID is the count's BranchId as text and whose
            /// value is totalin, using this scope's thresholds and min/max bounds.
            /// </summary>
            internal Models.DataRetrieverDataObject ToBranchDataObject(LiveInCountVM s)
            {
                var service = RetrievalScope.Service;
                return service.ProcessToDataObject(s.BranchId.ToString(), branch.BranchName, s.ValueDateTime, s.totalin, th1, th2, minValue, maxValue);
            }
            /// <summary>
            /// Collapses one time bucket to a single object: the key becomes its time, the largest
            /// Value in the group becomes its value, and the first element's ID is kept. For
            /// example, values 3, 7 and 5 at 10:15 give one object at 10:15 with value 7.
            /// </summary>
            internal Models.DataRetrieverDataObject ToGroupedBranchDataObject(IGrouping<DateTime, Models.DataRetrieverDataObject> s) => RetrievalScope.Service.ProcessToDataObject(s.Select(x => x).FirstOrDefault().ID, branch.BranchName, s.Key, s.Max(x => x.Value), th1, th2, minValue, maxValue);
        }
        private sealed class AreaLiveInScope<T>
        {
            public Ffareas area;
            public BranchLiveInScope<T> BranchScope;
            /// <summary>
            /// Area-level conversion that reuses the parent branch scope's thresholds and bounds;
            /// the ID passed is the count's timestamp as text and the label is the area name.
            /// </summary>
            internal Models.DataRetrieverDataObject ToAreaDataObject(LiveInCountVM s)
            {
                var service = BranchScope.RetrievalScope.Service;
                return service.ProcessToDataObject(s.ValueDateTime.ToString(), area.Name, s.ValueDateTime, s.totalin, BranchScope.th1, BranchScope.th2, BranchScope.minValue, BranchScope.maxValue);
            }
        }
        /// <summary>
        /// Occupancy counterpart of LiveInRetrievalScope, with the same inclusive fill range and
        /// interval rounding.
        /// </summary>
        private sealed class OccupancyRetrievalScope<T>
        {
            public DataRetrieverTypeVM dataToObtain;
            public DataRetrieverService Service;
            internal bool IsInFillRange(OccupancyCountVM w) => w.ValueDateTime >= dataToObtain.FillDataFromThisDate && w.ValueDateTime <= dataToObtain.FillDataTillThisDate;
            internal DateTime ToIntervalDateTime(Models.DataRetrieverDataObject x) => Service.ProcessDateTimeToIntervalDateTime(dataToObtain, x.ValueDateTime);
        }
        private sealed class BranchOccupancyScope<T>
        {
            public Ffbranches branch;
            public DateTime localStartTime;
            public int th1;
            public int th2;
            public int minValue;
            public int maxValue;
            public OccupancyRetrievalScope<T> RetrievalScope;
            internal Models.DataRetrieverDataObject ToBranchDataObject(OccupancyCountVM s)
            {
                var service = RetrievalScope.Service;
                // Same as the live-in branch conversion, except the value taken from each count is
                // occupancy and not totalin.
                return service.ProcessToDataObject(s.BranchId.ToString(), branch.BranchName, s.ValueDateTime, s.occupancy, th1, th2, minValue, maxValue);
            }
            /// <summary>
            /// Keeps the peak occupancy per time bucket and the first element's ID, as in the
            /// live-in grouping.
            /// </summary>
            internal Models.DataRetrieverDataObject ToGroupedBranchDataObject(IGrouping<DateTime, Models.DataRetrieverDataObject> s) => RetrievalScope.Service.ProcessToDataObject(s.Select(x => x).FirstOrDefault().ID, branch.BranchName, s.Key, s.Max(x => x.Value), th1, th2, minValue, maxValue);
        }
        private sealed class SiteHealthCheckScope
        {
            public ResponseWithDataVM<List<string>> response;
            public DataRetrieverService Service;
            /// <summary>
            /// Reads the site health check JSON files, turns each result into a SiteHealthChecks
            /// row, merges those rows with matching stored rows, saves additions and updates, and
            /// then deletes the files. Any failure is reported through response and not thrown to
            /// the caller.
            /// </summary>
            internal void ImportSiteHealthChecks()
            {
                try
                {
                    // One timestamp is shared by every new and updated row in this run, so the
                    // whole import carries the same AnalyzeDateTime.
                    var datetimeUTC = DateTime.UtcNow;
                    // The folder is the output root plus the enum member's name, joined with
                    // backslash separators.
                    var path = $"{Utility.Root()}PythonOutputFiles\\{Enum.GetName(typeof(PythonProcessDataType), PythonProcessDataType.SiteHealthCheck)}\\";
                    var fileArray = new string[] {
                        "BranchDataOutput.json",
                        "AreaDataOutput.json",
                        "CameraDataOutput.json"
                    };
                    // Only the three listed file names are processed, compared by exact name;
                    // other files in the folder are left untouched and are not deleted.
                    var fileInfoList = new DirectoryInfo(path).GetFiles("*").Where(x => fileArray.Contains(x.Name)).ToList();
                    var issues = new List<SiteHealthChecks>();

                    foreach (var fileInfo in fileInfoList)
                    {
                        try
                        {
                            // Each response carries Type, TypeId and MetricCode, and each of its
                            // Result entries becomes a separate row with its own analyze type,
                            // score and event window.
                            var readData = Utility.ReadJsonFromFile<List<PythonSiteHealthCheckResponse>>(fileInfo.FullName);

                            readData.ForEach(x => {
                                x.Result.ForEach(y => {
                                    issues.Add(new SiteHealthChecks
                                    {
                                        Type = (int)x.Type,
                                        TypeId = x.TypeId,
                                        MetricCode = x.MetricCode,
                                        AnalyzeType = (int)y.AnalyzeType,
                                        Score = y.Score,
                                        EventOccuredDateTime = y.StartDateTime,
                                        EventEndDateTime = y.EndDateTime,
                                        AnalyzeDateTime = datetimeUTC
                                    });
                                });
                            });
                        }
                        catch (Exception ex)
                        {
                            // A bad file marks the response unsuccessful but the loop goes on with
                            // the other files; rows already added from that file before the error
                            // stay in issues.
                            response.IsSuccessful = false;
                            response.Data.Add($"Error when trying to read files in {Enum.GetName(typeof(PythonProcessDataType), PythonProcessDataType.SiteHealthCheck)} folder.\n{ex.Message}");
                        }
                    }

                    var querySiteHealthCheckToAdd = new List<SiteHealthChecks>();
                    var querySiteHealthCheckToUpdate = new List<SiteHealthChecks>();
                    // Each field is tested against the set of values independently, so this can
                    // load rows whose field combination matches no single issue; the exact
                    // five-field match below filters those out.
                    var querySiteHealthCheckList = Service.queryDataService.GetSiteHealthCheckWhere(x => issues.Select(y => y.Type).ToList().Contains(x.Type) &&
                                                                                                    issues.Select(y => y.TypeId).ToList().Contains(x.TypeId) &&
                                                                                                    issues.Select(y => y.MetricCode).ToList().Contains(x.MetricCode) &&
                                                                                                    issues.Select(y => y.AnalyzeType).ToList().Contains(x.AnalyzeType) &&
                                                                                                    issues.Select(y => y.EventOccuredDateTime).ToList().Contains(x.EventOccuredDateTime)).ToList();

                    foreach (var issue in issues)
                    {
                        // The key is Type, TypeId, MetricCode, AnalyzeType and
                        // EventOccuredDateTime. The lookup only searches rows loaded from the
                        // store, so two identical new issues in one batch each become their own
                        // added row.
                        var query = querySiteHealthCheckList.Where(x => x.Type == issue.Type && x.TypeId == issue.TypeId && x.MetricCode == issue.MetricCode && x.AnalyzeType == issue.AnalyzeType && x.EventOccuredDateTime == issue.EventOccuredDateTime).FirstOrDefault();

                        if (query != null)
                        {
                            query.AnalyzeDateTime = datetimeUTC;
                            // A positive stored score keeps the larger of the two, otherwise the
                            // smaller: stored 0.6 and new 0.8 give 0.8, stored -0.4 and new -0.7
                            // give -0.7. A null score on either side throws and the outer catch
                            // ends the run before anything is saved.
                            query.Score = query.Score > 0 ? Math.Max(issue.Score.Value, query.Score.Value) : Math.Min(issue.Score.Value, query.Score.Value);
                            // The end time is only replaced when the new result has one, so an
                            // event that is still open does not clear a stored end time.
                            query.EventEndDateTime = issue.EventEndDateTime.HasValue ? issue.EventEndDateTime : query.EventEndDateTime;
                            querySiteHealthCheckToUpdate.Add(query);
                        }
                        else
                        {
                            // No stored row has this key, so a new row is built from the issue and
                            // stamped with this run's time.
                            query = new SiteHealthChecks();
                            query.Type = issue.Type;
                            query.TypeId = issue.TypeId;
                            query.MetricCode = issue.MetricCode;
                            query.AnalyzeType = issue.AnalyzeType;
                            query.Score = issue.Score;
                            query.EventOccuredDateTime = issue.EventOccuredDateTime;
                            query.EventEndDateTime = issue.EventEndDateTime;
                            query.AnalyzeDateTime = datetimeUTC;
                            querySiteHealthCheckToAdd.Add(query);
                        }
                    }

                    // Saving happens only after the whole merge has been worked out, and the files
                    // are deleted only if both save calls return without throwing.
                    if (querySiteHealthCheckToAdd.Count > 0)
                    {
                        Service.queryDataService.SiteHealthCheckAddRange(querySiteHealthCheckToAdd);
                    }

                    if (querySiteHealthCheckToUpdate.Count > 0)
                    {
                        Service.queryDataService.SiteHealthCheckUpdateRange(querySiteHealthCheckToUpdate);
                    }

                    // Every matched file is deleted, including one whose read failed above, so its
                    // contents are not retried on a later run.
                    foreach (var fileInfo in fileInfoList)
                    {
                        fileInfo.Delete();
                    }

                }
                catch (Exception ex)
                {
                    // Catches failures outside the per-file reads, such as a missing folder or a
                    // failing save; in that case the files are kept.
                    response.IsSuccessful = false;
                    response.ErrorMessage = ex.Message;
                }
            }
        }
        /// <summary>
        /// Holds the same per-file state as the import method above, so the file filter and row
        /// mapping can be passed as methods or delegates.
        /// </summary>
        private sealed class SiteHealthCheckFileScope
        {
            public string[] fileArray;
            public List<SiteHealthChecks> issues;
            public DateTime datetimeUTC;
            public Action<PythonSiteHealthCheckResponse> AddIssuesAction;
            internal bool IsExpectedFile(FileInfo x) => fileArray.Contains(x.Name);
            /// <summary>
            /// Maps one response into rows exactly as the import loop does, appending to the shared
            /// issues list and stamping datetimeUTC.
            /// </summary>
            internal void AddIssues(PythonSiteHealthCheckResponse x)
            {
                x.Result.ForEach(y => {
                    issues.Add(new SiteHealthChecks
                    {
                        Type = (int)x.Type,
                        TypeId = x.TypeId,
                        MetricCode = x.MetricCode,
                        AnalyzeType = (int)y.AnalyzeType,
                        Score = y.Score,
                        EventOccuredDateTime = y.StartDateTime,
                        EventEndDateTime = y.EndDateTime,
                        AnalyzeDateTime = datetimeUTC
                    });
                });
            }
        }
        private sealed class IssueMatchScope
        {
            public SiteHealthChecks issue;
            /// <summary>
            /// Same five-field key as the import's match, so both must change together if the key
            /// changes.
            /// </summary>
            internal bool Matches(SiteHealthChecks x) => x.Type == issue.Type && x.TypeId == issue.TypeId && x.MetricCode == issue.MetricCode && x.AnalyzeType == issue.AnalyzeType && x.EventOccuredDateTime == issue.EventOccuredDateTime;
        }
        private sealed class GenerationDateScope
        {
            public DateTime? dateToGenerate;
        }
        /// <summary>
        /// Carries the company, route, trip, serial and branch lists for bus data generation, with
        /// the date to generate reached through DateScope.
        /// </summary>
        private sealed class BusCompanyScope
        {
            public List<long> CompanyIdList;
            public List<Guid> TheseCompaniesBusRouteIdList;
            public List<Guid> TheseCompaniesBusTripIdList;
            public List<Guid> busTripIDList;
            public List<string> busSerialList;
            public IEnumerable<long> branchIDList;
            public List<Ffbranches> branchList;
            public GenerationDateScope DateScope;
        }
        private sealed class BusTripScope
        {
            public BusBusTripLink busTrip;
            public BusCompanyScope CompanyScope;
            /// <summary>
            /// Links a station to the trip in this scope by BusTripId.
            /// </summary>
            internal bool IsStationOfTrip(BusTripStationLinks w) => w.BusTripId == busTrip.BusTripId;
            /// <summary>
            /// A site belongs to the trip when its camera serial equals the trip's serial.
            /// </summary>
            internal bool IsSiteOfTrip(BusSiteIdView w) => w.Serial == busTrip.Serial;
            internal bool IsTrip(BusTrips w) => w.Id == busTrip.BusTripId;
        }
        private sealed class BusSiteScope
        {
            public BusSiteIdView busSiteID;
            public List<TripAreaCumulativeCount> ThisTripAreaCumulativeCount;
            public string serialToGetData;
            public DateTime thisTripStartTime;
            public DateTime thisTripEndTime;
            public string busRouteID;
            public string busTripIDInString;
            public long NoAreaCumulativeOccupancyForThisBusTrip;
            public BusTripScope TripScope;
            public Func<Ffbranches, bool> BranchPredicate;
            public Func<Ffbranches, bool> SecondBranchPredicate;
            /// <summary>
            /// Adds a zero-count entry so that an area with no counts still appears in this trip's
            /// cumulative list.
            /// </summary>
            internal void AddEmptyAreaCount(Ffareas f) => ThisTripAreaCumulativeCount.Add(new TripAreaCumulativeCount() { AreaId = f.Id, CumulativeCount = 0 });
            /// <summary>
            /// BranchId.Value throws when the site has no branch, so only sites that have a branch
            /// should reach this predicate.
            /// </summary>
            internal bool IsSiteBranch(Ffbranches w) => w.Id == busSiteID.BranchId.Value;
        }
        private sealed class BusStationScope
        {
            public BusTripStationLinks busStation;
            public BusSiteScope SiteScope;
            /// <summary>
            /// Keeps GPS points from this camera whose nearest station is this station, comparing
            /// ids without regard to case, and whose local time falls inside the trip window, both
            /// ends included; a null NearestStationId throws.
            /// </summary>
            internal bool IsStationGpsPoint(BusGPSData w) => w.CameraSerial == SiteScope.serialToGetData && w.NearestStationId.ToLower() == busStation.BusStationId.ToString().ToLower() && w.LocalDateTime >= SiteScope.thisTripStartTime && w.LocalDateTime <= SiteScope.thisTripEndTime;
        }
        private sealed partial class StationVisitScope
        {
            public DateTime actualArrivingTime;
            public DateTime actualLeavingTime;
            public DateTime GPSArrivalTimeWithNearestDist;
            public List<BusData> AreaLevelBusData;
            public BusStationScope StationScope;
            /// <summary>
            /// Counting data stores BranchId as text, so the site's branch id is turned into a
            /// string to compare; counts exactly at the arriving or leaving time are included.
            /// </summary>
            internal bool IsCountingInVisit(BusCountingData w) => w.BranchId == StationScope.SiteScope.busSiteID.BranchId.Value.ToString() && w.LocalDateTime >= actualArrivingTime && w.LocalDateTime <= actualLeavingTime;
        }
    }
}
