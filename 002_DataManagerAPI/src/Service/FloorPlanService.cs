/*
 * Builds floor-plan heat-map data for a floor plan and a time range, from filters in a request
 * body. LoadFloorPlanData reads the filters and snaps the range to 15-minute boundaries. It then
 * checks the database for which plot types the floor plan's areas use. For plot type 1 it calls
 * GetAreaPolygonMap for occupancy, and for plot type 2 it calls GetAreaSpotMap for footfall. Both
 * helpers query Cube.js schemas through DashboardService.CallCubeJsAPI and parse the rows with
 * GetAreaPolygonDataList or GetAreaSpotDataList. They return one whole-range summary entry, plus
 * one entry per 15-minute slot for historical data, and LoadFloorPlanData reshapes these into the
 * response.
 */
using DataManagerAPI.Databases.RetailCamControlPanel;
using DataManagerAPI.Helpers;
using DataManagerAPI.ViewModels;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Linq.Expressions;
using System.Security.Cryptography;
using System.Web;
using ApiResponse = VelbeMex.ViewModel.ApiResponse;

namespace DataManagerAPI.Service
{
    /// <summary>
    /// Only LoadFloorPlanData uses instance state; the other four methods are static and work only
    /// from their arguments and the Cube.js responses.
    /// </summary>
    public class FloorPlanService
    {
        /// <summary>
        /// Database query helper, created once per service instance; the static helpers cannot
        /// reach it.
        /// </summary>
        private readonly QueryDataService queryDataService;
        /// <summary>
        /// Wraps the given database context in a QueryDataService, which provides the floor plan
        /// and area plot lookups.
        /// </summary>
        public FloorPlanService(RetailCamControlPanelContext retailCamControlPanelContext)
        {
            queryDataService = new QueryDataService(retailCamControlPanelContext);
        }

        /// <summary>
        /// Returns an ApiResponse with status 200 and the heat-map payload. Any exception thrown
        /// along the way, such as a missing "query" or "filters" node or an unparsable date, is
        /// caught and turned into a 500 response.
        /// </summary>
        public ApiResponse LoadFloorPlanData([FromBody] JToken requestBody, string encryptedAToken)
        {
            ApiResponse response = new ApiResponse();
            try
            {
                long floorplanId = -1;
                string startDatestr = "";
                string endDatestr = "";
                bool isLive = false;

                // Filters are an array of objects with a "member" name and a "values" array, and
                // only the first value of each is read. Members are matched case-insensitively
                // after trimming. Unknown members are ignored, and a repeated member overwrites
                // the earlier one.
                JToken filters = requestBody["query"]["filters"];
                for (int i = 0; i < filters.Count(); i++)
                {
                    // If no floorplanid filter is present, floorplanId stays -1, so the lookups
                    // below match nothing. If no start or end filter is present, the empty string
                    // reaches Convert.ToDateTime, which throws and ends in the 500 branch.
                    switch (filters[i]["member"].ToString().Trim().ToLower())
                    {
                        case "floorplanid":
                            floorplanId = filters[i]["values"][0].ToObject<long>();
                            break;
                        case "startdatetime":
                            // Formatting.None serializes the raw JSON token, so a string value
                            // comes back wrapped in quotes, which the Replace strips before
                            // parsing.
                            startDatestr = filters[i]["values"][0].ToString(Formatting.None).Replace("\"", "");
                            break;
                        case "enddatetime":
                            endDatestr = filters[i]["values"][0].ToString(Formatting.None).Replace("\"", "");
                            break;
                        case "islive":
                            // The explicit cast needs a JSON boolean; a value that cannot be
                            // converted to bool throws and ends in the 500 branch.
                            isLive = (bool)filters[i]["values"][0];
                            break;
                    }
                }

                // The parsed start is converted to UTC before rounding, so the slots below are
                // aligned on UTC quarter hours.
                DateTime startT = Convert.ToDateTime(startDatestr);
                var start = startT.ToUniversalTime();

                // Rounds start up to the next 15-minute boundary unless it already sits on one.
                // For example, 10:07 gains 8 minutes to become 10:15, while 10:15 is left
                // unchanged.
                start = start.AddTicks(start.Ticks % TimeSpan.FromMinutes(15).Ticks == 0 ? 0 : TimeSpan.FromMinutes(15).Ticks - start.Ticks % TimeSpan.FromMinutes(15).Ticks);
                DateTime endT = Convert.ToDateTime(endDatestr);
                var end = endT.ToUniversalTime();
                // Rounds end down to the previous 15-minute boundary, so 11:52 becomes 11:45. With
                // start rounded up and end rounded down, the range covers only whole slots.
                end = end.AddTicks(-end.Ticks % TimeSpan.FromMinutes(15).Ticks);
                // endDate is midnight at the start of end's UTC day. If end rounded down to 23:45,
                // it is moved to the next midnight so the last slot of the day is kept. For
                // example, 23:59 becomes 23:45 and then 00:00 of the following day.
                DateTime endDate = Convert.ToDateTime(end.ToUniversalTime().ToString("yyyy-MM-dd"));
                if (end.Equals(endDate + (new TimeSpan(23, 45, 0))))
                    end = endDate.AddDays(1);
                // 9,000,000,000 ticks is 15 minutes (15 × 60 × 10,000,000), so this is the number
                // of whole slots in the range. For example, 10:15 to 11:00 gives 3.
                long duration = (end - start).Ticks / 9000000000;

                JToken areaPolygonData = JsonConvert.DeserializeObject<JToken>("[]");
                var floorPlanAreas = "";
                // Only a floor plan that is not soft-deleted is taken. If there is none, floorPlan
                // is null and the guard below decides whether the spots are read.
                SiteFloorplanDetails floorPlan = queryDataService.GetSiteFloorplanDetailsWhere(w => w.Id == floorplanId && w.IsDeleted == false).FirstOrDefault();
                // Collects the plot type of every area plot on this floor plan; duplicates are
                // kept, since the list is only tested with Contains.
                List<int> plotType = queryDataService.GetAreaPlotsWhere(w => w.FloorplanId == floorplanId).Select(s => s.PlotType).ToList();

                // The stored FloorplanData JSON is used only when it parses and has a non-empty
                // "spots" array. Otherwise floorPlanAreas stays an empty string in the response.
                if (!floorPlan.IsNullOrEmpty() && !floorPlan.FloorplanData.IsNullOrEmpty() && !JsonConvert.DeserializeObject<JToken>(floorPlan.FloorplanData)["spots"].IsNullOrEmpty() && JsonConvert.DeserializeObject<JToken>(floorPlan.FloorplanData)["spots"].Count() > 0)
                {
                    areaPolygonData = JsonConvert.DeserializeObject<JToken>(floorPlan.FloorplanData)["spots"];
                    // The whole stored JSON string is passed on HTML-decoded, not just the spots,
                    // and is returned to the caller as FloorPlanAreas.
                    floorPlanAreas = HttpUtility.HtmlDecode(floorPlan.FloorplanData.ToString());
                }

                List<AreaPolygonMap> areaPolygonMaps = new List<AreaPolygonMap>();
                List<AreaSpotMap> areaSpotMaps = new List<AreaSpotMap>();
                // Plot type 1 areas feed occupancy polygons. Their area ids are read again with
                // that type as a filter, made distinct, and turned into strings for the Cube.js
                // filter values.
                if (plotType.Contains(1))
                {
                    List<string> spaceAreas = queryDataService.GetAreaPlotsWhere(w => w.FloorplanId == floorplanId && w.PlotType == 1).Select(s => s.AreaId.ToString()).Distinct().ToList();
                    areaPolygonMaps = GetAreaPolygonMap(encryptedAToken, floorplanId, spaceAreas, floorPlanAreas, isLive, start, end);
                }
                // Plot type 2 areas feed footfall spots, gathered the same way. A floor plan can
                // have both types, in which case both queries run.
                if (plotType.Contains(2))
                {
                    List<string> footfallAreas = queryDataService.GetAreaPlotsWhere(w => w.FloorplanId == floorplanId && w.PlotType == 2).Select(s => s.AreaId.ToString()).Distinct().ToList();
                    areaSpotMaps = GetAreaSpotMap(encryptedAToken, floorplanId, footfallAreas, floorPlanAreas, isLive, start, end);
                }

                response.Status = (int)System.Net.HttpStatusCode.OK;
                response.Message = "OK";
                // Max and Min span every entry, including the whole-range summary entry, and fall
                // back to 0 when the list is empty. Crowd values are rounded up to whole numbers.
                // Each list is sorted by its DateTime string, which puts the
                // "1970-01-01T00:00:00Z" summary entry first. In the occupancy rows, the field
                // SSO02 carries PSO05_T2 and SSU06 carries PSO05_T3. AverageOccupancyRate,
                // CapacityUtilization and Occupancy carry SSO02, SSU06 and SSU03.
                response.Data = new
                {
                    MaxSumSpaceCount = areaPolygonMaps.Any() ? areaPolygonMaps.Max(r => r.SumPSO05) : 0,
                    MinSumSpaceCount = areaPolygonMaps.Any() ? areaPolygonMaps.Min(r => r.SumPSO05) : 0,
                    MaxSumCrowdGatheringCount = (int)Math.Ceiling(areaSpotMaps.Any() ? areaSpotMaps.Max(r => r.SumPFC01) : 0),
                    MinSumCrowdGatheringCount = (int)Math.Ceiling(areaSpotMaps.Any() ? areaSpotMaps.Min(r => r.SumPFC01) : 0),
                    AreaPolygonMaps = areaPolygonMaps.Select(r => new
                    {
                        DateTime = r.DateTime,
                        SumSpaceCount = r.SumPSO05,
                        FloorPlanAreas = r.FloorPlanAreas,
                        OccupancyData = r.OccupancyData.Select(o => new
                        {
                            RotateDegree = o.RotateDegree,
                            AreaId = o.AreaId,
                            AreaName = o.AreaName,
                            SpaceTypeAreaGroupId = o.SpaceTypeAreaGroupId,
                            SpaceTypeAreaGroupName = o.SpaceTypeAreaGroupName,
                            PolygonId = o.PolygonId,
                            PolygonName = o.PolygonName,
                            SpaceCount = o.PSO05,
                            SSO02 = o.PSO05_T2,
                            SSU06 = o.PSO05_T3,
                            AverageOccupancyRate = o.SSO02,
                            CapacityUtilization = o.SSU06,
                            Occupancy = o.SSU03
                        })
                    }).OrderBy(o => o.DateTime).ToList(),
                    AreaSpotMaps = areaSpotMaps.Select(r => new
                    {
                        DateTime = r.DateTime,
                        SumCrowdGatheringCount = (int)Math.Ceiling(r.SumPFC01),
                        SumCrowdCount = (int)Math.Ceiling(r.SumPFC02),
                        FloorPlanAreas = r.FloorPlanAreas,
                        AreaSpotData = r.AreaSpotData.Select(o => new
                        {
                            RotateDegree = o.RotateDegree,
                            AreaId = o.AreaId,
                            AreaName = o.AreaName,
                            SpaceTypeAreaGroupId = o.SpaceTypeAreaGroupId,
                            SpaceTypeAreaGroupName = o.SpaceTypeAreaGroupName,
                            PolygonId = o.PolygonId,
                            PolygonName = o.PolygonName,
                            CrowdGatheringCount = (int)Math.Ceiling(o.PFC01),
                            CrowdCount = (int)Math.Ceiling(o.PFC02)
                        })
                    }).OrderBy(o => o.DateTime).ToList()
                };
            }
            catch (Exception ex)
            {
                // Error holds the raw exception message, and Message holds the text produced by
                // Utility.ProcessExceptionDetails.
                response.Status = (int)System.Net.HttpStatusCode.InternalServerError;
                response.Error = ex.Message;
                response.Message = Utility.ProcessExceptionDetails(ex);
            }
            return response;
        }


        /// <summary>
        /// Returns occupancy entries for the given areas. In historical mode, the first entry is a
        /// whole-range summary stamped "1970-01-01T00:00:00Z", followed by one entry per 15-minute
        /// slot from start up to end. In live mode, only the single summary entry is returned. No
        /// measures are requested; every value comes back as a dimension.
        /// </summary>
        public static List<AreaPolygonMap> GetAreaPolygonMap(string encryptedAToken, long floorplanId, List<string> areaList, string floorplanData, bool isLive, DateTime start, DateTime end)
        {
            var cubeSchema = "";
            List<object> filtersOccupancyCnt = new List<object>();
            List<string> measuresOccupancyCnt = new List<string>();
            List<string> dimensionsOccupancyCnt = new List<string>();
            List<object> timeDimensionsOccupancyCnt = new List<object>();
            // Historical mode uses the 15-minute occupancy schema, filtered to this floor plan,
            // the given area ids and plot type 1.
            if (!isLive)
            {
                cubeSchema = "floor_occupancy_15minute";
                dimensionsOccupancyCnt = new List<string>()
                { cubeSchema + ".RotateDegree", cubeSchema + ".CompanyId", cubeSchema + ".BranchId", cubeSchema + ".AreaId", cubeSchema + ".AreaName", cubeSchema + ".FloorLevelAreaGroupId", cubeSchema + ".FloorLevelAreaGroupName", cubeSchema + ".SpaceTypeAreaGroupId", cubeSchema + ".SpaceTypeAreaGroupName", cubeSchema + ".PolygonId", cubeSchema + ".PolygonName", cubeSchema + ".PSO05", cubeSchema + ".PSO05_T2", cubeSchema + ".PSO05_T3", cubeSchema + ".SSO02", cubeSchema + ".SSU06", cubeSchema + ".SSU03",  cubeSchema +".AboveCapacityDuration", cubeSchema +".Occupiedduration", cubeSchema +".Duration", cubeSchema + ".Time"
                };
                filtersOccupancyCnt.Add(new
                {
                    member = cubeSchema + ".FloorplanId",
                    @operator = "equals",
                    values = new List<string> { floorplanId.ToString() }
                });
                // areaList is passed through as the filter values, so an empty list is sent as an
                // empty equals filter.
                filtersOccupancyCnt.Add(new
                {
                    member = cubeSchema + ".AreaId",
                    @operator = "equals",
                    values = areaList
                });
                filtersOccupancyCnt.Add(new
                {
                    member = cubeSchema + ".PlotType",
                    @operator = "equals",
                    values = new List<string> { "1" }
                });
                // Subtracting one millisecond from end makes the range end-exclusive. A row
                // stamped exactly at end, which is the start of the next slot, is therefore left
                // out.
                timeDimensionsOccupancyCnt.Add(new
                {
                    dimension = cubeSchema + ".Time",
                    dateRange = new List<string> { start.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"), end.AddMilliseconds(-1).ToString("yyyy-MM-ddTHH:mm:ss.fffZ") },
                    granularity = "minute"
                });
            }
            else
            {
                // Live mode only prepares the dimension list here. Its filters are added later,
                // once the threshold query has given the area ids to ask for.
                cubeSchema = "site_area_occupancy_live";
                dimensionsOccupancyCnt = new List<string>()
                {cubeSchema +".Type", cubeSchema+ ".TypeId",cubeSchema+".OutputTopicName"
                ,cubeSchema+".PSO05",cubeSchema+".Time",cubeSchema+ ".RowNumber"};

            }
            List<AreaPolygonMap> AreaPolygonMaps = new List<AreaPolygonMap>();
            if (!isLive)
            {
                // The response content is expected to hold results[0].data; a different shape
                // throws and is handled by the caller's catch.
                var filteredResponse = DashboardService.CallCubeJsAPI(encryptedAToken, bypassToken: false, cubeSchema: cubeSchema,
                    dimensions: dimensionsOccupancyCnt, measures: measuresOccupancyCnt, filters: filtersOccupancyCnt, timeDimensions: timeDimensionsOccupancyCnt);

                var floorPlanData = new List<AreaPolygonData>();
                JToken results = JsonConvert.DeserializeObject<JToken>(filteredResponse.Content)["results"][0]["data"];
                floorPlanData = GetAreaPolygonDataList(results, cubeSchema);
                // Rows are grouped per area and polygon, averaging the counts and thresholds over
                // all slots. The first row supplies RotateDegree. SSO02 is average PSO05 over
                // average PSO05_T2 as a percentage, so 6 over 12 gives 50. SSU06 and SSU03 are
                // summed above-capacity and occupied durations over summed Duration, as
                // percentages.
                var summaryFloorplanData = floorPlanData.GroupBy(t => new { t.AreaId, t.AreaName, t.SpaceTypeAreaGroupId, t.SpaceTypeAreaGroupName, t.PolygonId, t.PolygonName }).Select(saom => new AreaPolygonSummaryMaps
                {
                    RotateDegree = saom.First().RotateDegree,
                    AreaId = saom.First().AreaId,
                    AreaName = saom.First().AreaName,
                    SpaceTypeAreaGroupId = saom.First().SpaceTypeAreaGroupId,
                    SpaceTypeAreaGroupName = saom.First().SpaceTypeAreaGroupName,
                    PolygonId = saom.First().PolygonId,
                    PolygonName = saom.First().PolygonName,
                    PSO05 = saom.Average(c => c.PSO05),
                    PSO05_T2 = saom.Average(c => c.PSO05_T2),
                    PSO05_T3 = saom.Average(c => c.PSO05_T3),
                    SSO02 = saom.Average(c => c.PSO05) / saom.Average(c => c.PSO05_T2) * 100,
                    SSU06 = (saom.Sum(c => c.AboveCapacityDuration) / saom.Sum(c => c.Duration)) * 100,
                    SSU03 = (saom.Sum(c => c.Occupiedduration) / saom.Sum(c => c.Duration)) * 100
                }).ToList();

                // The summary entry is the only historical entry that carries FloorPlanAreas. Its
                // SumPSO05 adds up the per-polygon averages.
                AreaPolygonMaps.Add(new AreaPolygonMap
                {
                    DateTime = "1970-01-01T00:00:00Z",
                    SumPSO05 = summaryFloorplanData.Sum(c => c.PSO05),
                    FloorPlanAreas = floorplanData,
                    OccupancyData = summaryFloorplanData.Select(saom => new AreaPolygonData
                    {
                        RotateDegree = saom.RotateDegree,
                        AreaId = saom.AreaId,
                        AreaName = saom.AreaName,
                        SpaceTypeAreaGroupId = saom.SpaceTypeAreaGroupId,
                        SpaceTypeAreaGroupName = saom.SpaceTypeAreaGroupName,
                        PolygonId = saom.PolygonId,
                        PolygonName = saom.PolygonName,
                        PSO05 = saom.PSO05,
                        PSO05_T2 = saom.PSO05_T2,
                        PSO05_T3 = saom.PSO05_T3,
                        SSO02 = saom.SSO02,
                        SSU06 = saom.SSU06,
                        SSU03 = saom.SSU03
                    }).ToList()
                });
                // The do-while always emits at least one slot, even when start is not before end.
                // For start 10:15 and end 11:00, it emits 10:15, 10:30 and 10:45.
                var tempStart = start;
                do
                {
                    // Rows are matched to a slot by comparing their Time string with the slot time
                    // in the same "yyyy-MM-ddTHH:mm:ssZ" format. Minute-granularity rows that do
                    // not fall on a quarter hour join no slot, and a slot with no rows gets a sum
                    // of 0 and an empty list.
                    AreaPolygonMaps.Add(new AreaPolygonMap
                    {
                        DateTime = tempStart.ToString("yyyy-MM-ddTHH:mm:ssZ"),
                        SumPSO05 = floorPlanData.Where(w => w.Time.Equals(tempStart.ToString("yyyy-MM-ddTHH:mm:ssZ"))).Sum(r => r.PSO05),
                        OccupancyData = floorPlanData.Where(w => w.Time.Equals(tempStart.ToString("yyyy-MM-ddTHH:mm:ssZ"))).ToList()
                    });
                    // Advancing by 15 minutes keeps the slots aligned with the rounding done in
                    // LoadFloorPlanData.
                    tempStart = tempStart.AddMinutes(15);
                } while (tempStart < end);
            }
            else
            {
                // Live mode first reads the area thresholds for this floor plan and plot type 1.
                // The areaList argument is not applied to this query.
                cubeSchema = "area_occupancy_threshold_view";
                var filtersThreshold1 = new List<object>();
                var measuresThreshold1 = new List<string>();
                var dimensionsThreshold1 = new List<string>();
                var timeDimensionsThreshold1 = new List<object>();
                filtersThreshold1.Add(new
                {
                    member = cubeSchema + ".FloorplanId",
                    @operator = "equals",
                    values = new List<string> { floorplanId.ToString() }
                });
                filtersThreshold1.Add(new
                {
                    member = cubeSchema + ".PlotType",
                    @operator = "equals",
                    values = new List<string> { "1" }
                });
                dimensionsThreshold1 = new List<string>()
                { cubeSchema + ".FloorplanId",cubeSchema + ".RotateDegree",cubeSchema + ".CompanyId",cubeSchema + ".BranchId",cubeSchema + ".AreaId",cubeSchema + ".AreaName",cubeSchema + ".FloorLevelAreaGroupId",cubeSchema + ".FloorLevelAreaGroupName",cubeSchema + ".SpaceTypeAreaGroupId",cubeSchema + ".SpaceTypeAreaGroupName",cubeSchema + ".PolygonId", cubeSchema + ".PolygonName", cubeSchema + ".PSO05_T2", cubeSchema + ".PSO05_T3"
                };
                var threshold1 = DashboardService.CallCubeJsAPI(encryptedAToken, bypassToken: false, cubeSchema: cubeSchema,
                    dimensions: dimensionsThreshold1, measures: measuresThreshold1, filters: filtersThreshold1, timeDimensions: timeDimensionsThreshold1);
                List<AreaPolygonData> filteredAreaThreshold = new List<AreaPolygonData>();
                JToken results1 = JsonConvert.DeserializeObject<JToken>(threshold1.Content)["results"][0]["data"];
                filteredAreaThreshold = GetAreaPolygonDataList(results1, cubeSchema);
                List<AreaPolygonData> floorPlanData = new List<AreaPolygonData>();
                // With no threshold rows, no live query is made and the result is a summary entry
                // with SumPSO05 0 and no occupancy data.
                if (filteredAreaThreshold.Count() != 0)
                {
                    List<string> areIdList = new List<string>();
                    foreach (long areaId in filteredAreaThreshold.Select(s => s.AreaId).ToList())
                    {
                        areIdList.Add(areaId.ToString());
                    }
                    // The live query reuses the lists declared at the top, which are still empty
                    // here apart from the dimensions. It filters on TypeId equal to the threshold
                    // area ids, Type "3" and RowNumber "1".
                    cubeSchema = "site_area_occupancy_live";
                    filtersOccupancyCnt.Add(new
                    {
                        member = cubeSchema + ".TypeId",
                        @operator = "equals",
                        values = areIdList
                    });
                    filtersOccupancyCnt.Add(new
                    {
                        member = cubeSchema + ".Type",
                        @operator = "equals",
                        values = new List<string> { "3" }
                    });
                    filtersOccupancyCnt.Add(new
                    {
                        member = cubeSchema + ".RowNumber",
                        @operator = "equals",
                        values = new List<string> { "1" }
                    });
                    var liveData = DashboardService.CallCubeJsAPI(encryptedAToken, bypassToken: false, cubeSchema: cubeSchema,
                        dimensions: dimensionsOccupancyCnt, measures: measuresOccupancyCnt, filters: filtersOccupancyCnt, timeDimensions: timeDimensionsOccupancyCnt);
                    List<AreaPolygonData> filteredAreaLive = new List<AreaPolygonData>();
                    JToken results2 = JsonConvert.DeserializeObject<JToken>(liveData.Content)["results"][0]["data"];
                    filteredAreaLive = GetAreaPolygonDataList(results2, cubeSchema);
                    // An inner join pairs each live row with every threshold row whose AreaId
                    // equals the live TypeId. An area with several polygons therefore yields one
                    // output row per polygon, and live rows with no threshold are dropped. SSO02
                    // is live over threshold as a percentage. SSU06 and SSU03 use integer
                    // arithmetic and come out as exactly 100 or 0. For example, live 8 against
                    // PSO05_T2 10 gives SSO02 80, SSU06 0 and SSU03 100.
                    floorPlanData = filteredAreaLive.Join(filteredAreaThreshold, l => l.TypeId, t => t.AreaId, (live, threshold) => new AreaPolygonData
                    {
                        RotateDegree = threshold.RotateDegree,
                        AreaId = threshold.AreaId,
                        AreaName = threshold.AreaName,
                        FloorLevelAreaGroupId = threshold.FloorLevelAreaGroupId,
                        FloorLevelAreaGroupName = threshold.FloorLevelAreaGroupName,
                        SpaceTypeAreaGroupId = threshold.SpaceTypeAreaGroupId,
                        SpaceTypeAreaGroupName = threshold.SpaceTypeAreaGroupName,
                        PolygonId = threshold.PolygonId,
                        PolygonName = threshold.PolygonName,
                        PSO05 = live.PSO05,
                        PSO05_T2 = threshold.PSO05_T2,
                        PSO05_T3 = threshold.PSO05_T3,
                        SSO02 = live.PSO05 / threshold.PSO05_T2 * 100,
                        SSU06 = (live.PSO05 > threshold.PSO05_T2 ? 900 : 0) / 900 * 100,
                        SSU03 = (live.PSO05 >= 1 ? 900 : 0) / 900 * 100,
                        Time = live.Time
                    }).ToList();
                }
                // The single live entry holds the joined rows directly, with no averaging, and
                // SumPSO05 adds up their PSO05 values.
                AreaPolygonMaps.Add(new AreaPolygonMap
                {
                    DateTime = "1970-01-01T00:00:00Z",
                    SumPSO05 = floorPlanData.Sum(r => (double)r.PSO05),
                    FloorPlanAreas = floorplanData,
                    OccupancyData = floorPlanData
                });
            }
            return AreaPolygonMaps;
        }

        /// <summary>
        /// Returns footfall entries built like GetAreaPolygonMap, using PFC01 and PFC02 instead of
        /// occupancy. The result is a "1970-01-01T00:00:00Z" summary entry, followed by 15-minute
        /// slots in historical mode only.
        /// </summary>
        public static List<AreaSpotMap> GetAreaSpotMap(string encryptedAToken, long floorplanId, List<string> areaList, string floorplanData, bool isLive, DateTime start, DateTime end)
        {
            var cubeSchema = "";
            List<object> filtersFootfallCnt = new List<object>();
            List<string> measuresFootfallCnt = new List<string>();
            List<string> dimensionsFootfallCnt = new List<string>();
            List<object> timeDimensionsFootfallCnt = new List<object>();
            if (!isLive)
            {
                // Only historical mode adds a time dimension, using the same end-exclusive range
                // as the occupancy query.
                cubeSchema = "floor_footfallcounting_15minute";
                timeDimensionsFootfallCnt.Add(new
                {
                    dimension = cubeSchema + ".Time",
                    dateRange = new List<string> { start.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"), end.AddMilliseconds(-1).ToString("yyyy-MM-ddTHH:mm:ss.fffZ") },
                    granularity = "minute"
                });
            }
            else
            {
                cubeSchema = "floor_footfallcounting_live";
            }
            // The same dimensions and filters serve both schemas, with plot type 2 and the given
            // area ids. The live query is therefore narrowed by areaList too, unlike live
            // occupancy.
            dimensionsFootfallCnt = new List<string>() { cubeSchema + ".FloorplanId", cubeSchema + ".RotateDegree", cubeSchema + ".CompanyId", cubeSchema+".BranchId",
            cubeSchema + ".AreaId", cubeSchema + ".AreaName", cubeSchema + ".FloorLevelAreaGroupId", cubeSchema +".FloorLevelAreaGroupName", cubeSchema + ".SpaceTypeAreaGroupId", cubeSchema +".SpaceTypeAreaGroupName",cubeSchema+".PolygonId", cubeSchema + ".PolygonName", cubeSchema+".PFC01",cubeSchema+".PFC02", cubeSchema+".Time",};
            filtersFootfallCnt.Add(new
            {
                member = cubeSchema + ".FloorplanId",
                @operator = "equals",
                values = new List<string> { floorplanId.ToString() }
            });
            filtersFootfallCnt.Add(new
            {
                member = cubeSchema + ".AreaId",
                @operator = "equals",
                values = areaList
            });
            filtersFootfallCnt.Add(new
            {
                member = cubeSchema + ".PlotType",
                @operator = "equals",
                values = new List<string> { "2" }
            });
            // A single Cube.js call serves both modes; the response must hold results[0].data or
            // the call throws into the caller's catch.
            var feetData = DashboardService.CallCubeJsAPI(encryptedAToken, bypassToken: false, cubeSchema: cubeSchema,
                dimensions: dimensionsFootfallCnt, measures: measuresFootfallCnt, filters: filtersFootfallCnt, timeDimensions: timeDimensionsFootfallCnt);

            var footfallData = new List<AreaSpotData>();
            JToken results = JsonConvert.DeserializeObject<JToken>(feetData.Content)["results"][0]["data"];
            footfallData = GetAreaSpotDataList(results, cubeSchema);
            List<AreaSpotMap> AreaFootfallMaps = new List<AreaSpotMap>();
            if (!isLive)
            {
                // Rows are grouped per area and polygon, and PFC01 and PFC02 are averaged over the
                // slots present in the response.
                var summaryFootfallData = footfallData.GroupBy(t => new { t.AreaId, t.AreaName, t.SpaceTypeAreaGroupId, t.SpaceTypeAreaGroupName, t.PolygonId, t.PolygonName }).Select(saom => new AreaSpotData
                {
                    RotateDegree = saom.First().RotateDegree,
                    AreaId = saom.First().AreaId,
                    AreaName = saom.First().AreaName,
                    SpaceTypeAreaGroupId = saom.First().SpaceTypeAreaGroupId,
                    SpaceTypeAreaGroupName = saom.First().SpaceTypeAreaGroupName,
                    PolygonId = saom.First().PolygonId,
                    PolygonName = saom.First().PolygonName,
                    PFC01 = saom.Average(c => c.PFC01),
                    PFC02 = saom.Average(c => c.PFC02)
                }).ToList();

                // The summary sums the per-polygon averages and is the only historical entry
                // carrying FloorPlanAreas.
                AreaFootfallMaps.Add(new AreaSpotMap
                {
                    DateTime = "1970-01-01T00:00:00Z",
                    SumPFC01 = summaryFootfallData.Sum(c => c.PFC01),
                    SumPFC02 = summaryFootfallData.Sum(c => c.PFC02),
                    FloorPlanAreas = floorplanData,
                    AreaSpotData = summaryFootfallData.Select(saom => new AreaSpotData
                    {
                        RotateDegree = saom.RotateDegree,
                        AreaId = saom.AreaId,
                        AreaName = saom.AreaName,
                        SpaceTypeAreaGroupId = saom.SpaceTypeAreaGroupId,
                        SpaceTypeAreaGroupName = saom.SpaceTypeAreaGroupName,
                        PolygonId = saom.PolygonId,
                        PolygonName = saom.PolygonName,
                        PFC01 = saom.PFC01,
                        PFC02 = saom.PFC02
                    }).ToList()
                });

                // Emits one slot per 15 minutes, with at least one slot, matching rows by their
                // formatted Time string as the occupancy slots do.
                var tempStart = start;
                do
                {
                    AreaFootfallMaps.Add(new AreaSpotMap
                    {
                        DateTime = tempStart.ToString("yyyy-MM-ddTHH:mm:ssZ"),
                        SumPFC01 = footfallData.Where(w => w.Time.Equals(tempStart.ToString("yyyy-MM-ddTHH:mm:ssZ"))).Sum(r => r.PFC01),
                        SumPFC02 = footfallData.Where(w => w.Time.Equals(tempStart.ToString("yyyy-MM-ddTHH:mm:ssZ"))).Sum(r => r.PFC02),
                        AreaSpotData = footfallData.Where(w => w.Time.Equals(tempStart.ToString("yyyy-MM-ddTHH:mm:ssZ"))).ToList()
                    });
                    tempStart = tempStart.AddMinutes(15);
                } while (tempStart < end);
            }
            else
            {
                // Live rows are copied one for one without grouping, so repeated rows for a
                // polygon each count toward the sums.
                AreaFootfallMaps.Add(new AreaSpotMap
                {
                    DateTime = "1970-01-01T00:00:00Z",
                    SumPFC01 = footfallData.Sum(c => c.PFC01),
                    SumPFC02 = footfallData.Sum(c => c.PFC02),
                    FloorPlanAreas = floorplanData,
                    AreaSpotData = footfallData.Select(saom => new AreaSpotData
                    {
                        RotateDegree = saom.RotateDegree,
                        AreaId = saom.AreaId,
                        AreaName = saom.AreaName,
                        SpaceTypeAreaGroupId = saom.SpaceTypeAreaGroupId,
                        SpaceTypeAreaGroupName = saom.SpaceTypeAreaGroupName,
                        PolygonId = saom.PolygonId,
                        PolygonName = saom.PolygonName,
                        PFC01 = saom.PFC01,
                        PFC02 = saom.PFC02
                    }).ToList()
                });
            }

            return AreaFootfallMaps;
        }

        /// <summary>
        /// Turns each Cube.js data row into an AreaPolygonData, reading every field through
        /// DashboardService.IsNullOrEmptyWithDefaultValue with the field name and schema. Both
        /// occupancy schemas use it, so fields one schema does not return are still requested by
        /// name. An empty data array gives an empty list.
        /// </summary>
        public static List<AreaPolygonData> GetAreaPolygonDataList(JToken floorPlanData, string cubeSchema)
        {
            var faOccupancyData = new List<AreaPolygonData>();
            for (int i = 0; i < floorPlanData.Count(); i++)
            {
                // Text fields are HTML-decoded. Time is formatted as "yyyy-MM-ddTHH:mm:ssZ" with a
                // literal Z, the same format the slot loops compare against.
                faOccupancyData.Add(new AreaPolygonData
                {
                    TypeId = DashboardService.IsNullOrEmptyWithDefaultValue<long>("TypeId", floorPlanData[i], cubeSchema),
                    RotateDegree = DashboardService.IsNullOrEmptyWithDefaultValue<long>("RotateDegree", floorPlanData[i], cubeSchema),
                    AreaId = DashboardService.IsNullOrEmptyWithDefaultValue<long>("AreaId", floorPlanData[i], cubeSchema),
                    AreaName = HttpUtility.HtmlDecode(DashboardService.IsNullOrEmptyWithDefaultValue<string>("AreaName", floorPlanData[i], cubeSchema)),
                    FloorLevelAreaGroupId = DashboardService.IsNullOrEmptyWithDefaultValue<long>("FloorLevelAreaGroupId", floorPlanData[i], cubeSchema),
                    FloorLevelAreaGroupName = HttpUtility.HtmlDecode(DashboardService.IsNullOrEmptyWithDefaultValue<string>("FloorLevelAreaGroupName", floorPlanData[i], cubeSchema)),
                    SpaceTypeAreaGroupId = DashboardService.IsNullOrEmptyWithDefaultValue<long>("SpaceTypeAreaGroupId", floorPlanData[i], cubeSchema),
                    SpaceTypeAreaGroupName = HttpUtility.HtmlDecode(DashboardService.IsNullOrEmptyWithDefaultValue<string>("SpaceTypeAreaGroupName", floorPlanData[i], cubeSchema)),
                    PolygonId = HttpUtility.HtmlDecode(DashboardService.IsNullOrEmptyWithDefaultValue<string>("PolygonId", floorPlanData[i], cubeSchema)),
                    PolygonName = HttpUtility.HtmlDecode(DashboardService.IsNullOrEmptyWithDefaultValue<string>("PolygonName", floorPlanData[i], cubeSchema)),
                    PSO05 = DashboardService.IsNullOrEmptyWithDefaultValue<double>("PSO05", floorPlanData[i], cubeSchema),
                    PSO05_T2 = DashboardService.IsNullOrEmptyWithDefaultValue<double>("PSO05_T2", floorPlanData[i], cubeSchema),
                    PSO05_T3 = DashboardService.IsNullOrEmptyWithDefaultValue<double>("PSO05_T3", floorPlanData[i], cubeSchema),

                    SSO02 = DashboardService.IsNullOrEmptyWithDefaultValue<double>("SSO02", floorPlanData[i], cubeSchema),
                    SSU06 = DashboardService.IsNullOrEmptyWithDefaultValue<double>("SSU06", floorPlanData[i], cubeSchema),
                    SSU03 = DashboardService.IsNullOrEmptyWithDefaultValue<double>("SSU03", floorPlanData[i], cubeSchema),

                    AboveCapacityDuration = DashboardService.IsNullOrEmptyWithDefaultValue<double>("AboveCapacityDuration", floorPlanData[i], cubeSchema),
                    Occupiedduration = DashboardService.IsNullOrEmptyWithDefaultValue<double>("Occupiedduration", floorPlanData[i], cubeSchema),
                    Duration = DashboardService.IsNullOrEmptyWithDefaultValue<double>("Duration", floorPlanData[i], cubeSchema),
                    Time = DashboardService.IsNullOrEmptyWithDefaultValue<DateTime>("Time", floorPlanData[i], cubeSchema).ToString("yyyy-MM-ddTHH:mm:ssZ")
                });
            }
            return faOccupancyData;
        }

        /// <summary>
        /// Footfall counterpart of GetAreaPolygonDataList: one AreaSpotData per data row, read
        /// field by field through the same helper.
        /// </summary>
        public static List<AreaSpotData> GetAreaSpotDataList(JToken floorPlanData, string cubeSchema)
        {
            var floorPlanFeetData = new List<AreaSpotData>();
            for (int i = 0; i < floorPlanData.Count(); i++)
            {
                // Time uses the same string format as the footfall slot loop; a change to either
                // side would stop rows from matching any slot.
                floorPlanFeetData.Add(new AreaSpotData
                {
                    RotateDegree = DashboardService.IsNullOrEmptyWithDefaultValue<long>("RotateDegree", floorPlanData[i], cubeSchema),
                    AreaId = DashboardService.IsNullOrEmptyWithDefaultValue<long>("AreaId", floorPlanData[i], cubeSchema),
                    AreaName = HttpUtility.HtmlDecode(DashboardService.IsNullOrEmptyWithDefaultValue<string>("AreaName", floorPlanData[i], cubeSchema)),
                    FloorLevelAreaGroupId = DashboardService.IsNullOrEmptyWithDefaultValue<long>("FloorLevelAreaGroupId", floorPlanData[i], cubeSchema),
                    FloorLevelAreaGroupName = HttpUtility.HtmlDecode(DashboardService.IsNullOrEmptyWithDefaultValue<string>("FloorLevelAreaGroupName", floorPlanData[i], cubeSchema)),
                    SpaceTypeAreaGroupId = DashboardService.IsNullOrEmptyWithDefaultValue<long>("SpaceTypeAreaGroupId", floorPlanData[i], cubeSchema),
                    SpaceTypeAreaGroupName = HttpUtility.HtmlDecode(DashboardService.IsNullOrEmptyWithDefaultValue<string>("SpaceTypeAreaGroupName", floorPlanData[i], cubeSchema)),
                    PolygonId = HttpUtility.HtmlDecode(DashboardService.IsNullOrEmptyWithDefaultValue<string>("PolygonId", floorPlanData[i], cubeSchema)),
                    PolygonName = HttpUtility.HtmlDecode(DashboardService.IsNullOrEmptyWithDefaultValue<string>("PolygonName", floorPlanData[i], cubeSchema)),
                    PFC01 = DashboardService.IsNullOrEmptyWithDefaultValue<double>("PFC01", floorPlanData[i], cubeSchema),
                    PFC02 = DashboardService.IsNullOrEmptyWithDefaultValue<double>("PFC02", floorPlanData[i], cubeSchema),
                    Time = DashboardService.IsNullOrEmptyWithDefaultValue<DateTime>("Time", floorPlanData[i], cubeSchema).ToString("yyyy-MM-ddTHH:mm:ssZ")
                });
            }
            return floorPlanFeetData;
        }
    }
}
