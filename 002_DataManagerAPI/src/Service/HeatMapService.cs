/*
 * Builds floor plan heat maps and footfall counts for API requests. Each public entry point reads
 * its inputs from a date string or a JSON request body, then reaches Cube.js through GetHeatMaps
 * or FloorPlanService.GetAreaSpotMap, and wraps the result in an ApiResponse with status 200. Any
 * exception is caught and becomes a status 500 response that carries the exception message, so
 * callers never see it thrown. GetHeatMaps turns the cube rows into one heat map per floor plan,
 * company and branch. The only shared state is the QueryDataService, which reads floor plans and
 * area plots from the injected context.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using DataManagerAPI.Databases.RetailCamControlPanel;
using DataManagerAPI.Helpers;
using DataManagerAPI.ViewModels;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ApiResponse = VelbeMex.ViewModel.ApiResponse;

namespace DataManagerAPI.Service
{
    /// <summary>
    /// Heat maps and footfall counts of floor plans, read from Cube.js (cube floor_heatmap_15minute: the count each
    /// device saw at each X/Y point per 15 minutes; footfall through FloorPlanService's spot maps).
    /// </summary>
    public class HeatMapService
    {
        /// <summary>
        /// Every cube member name is this prefix plus a field, such as floor_heatmap_15minute.X.
        /// GetHeatMaps also passes it when reading fields out of the result rows.
        /// </summary>
        internal const string HeatMapCube = "floor_heatmap_15minute";

        private readonly QueryDataService queryDataService;

        public HeatMapService(RetailCamControlPanelContext retailCamControlPanelContext)
        {
            // Floor plan and area plot lookups in this class all go through this wrapper around
            // the context the caller supplies.
            queryDataService = new QueryDataService(retailCamControlPanelContext);
        }

        /// <summary>
        /// The heat of every floor plan over the day of the given date time (all companies: the caller is a superadmin).
        /// </summary>
        public ApiResponse FloorPlanHeatMapAggregation(string dateTime)
        {
            ApiResponse response = new ApiResponse();
            try
            {
                // Removing T and Z turns an ISO-style value into plain date-time text before
                // parsing. .Date then drops the time, so any moment of a day selects that whole
                // day.
                DateTime day = Convert.ToDateTime(dateTime.Replace("T", " ").Replace("Z", "")).Date;
                // The bypass token is used with no filters, so the heat of every company's floor
                // plans over [day, day + 1) comes back.
                List<FloorPlanHeatMap> heatMaps = GetHeatMaps(Utility.CubeJSByPassToken, true, new List<object>(), day, day.AddDays(1));
                var floorPlanIds = heatMaps.Select(s => s.FloorplanId).ToList();
                var floorPlans = queryDataService.GetSiteFloorplanDetailsWhere(w => floorPlanIds.Contains(w.Id) && w.IsDeleted == false);
                // Drops heat maps whose floor plan no longer exists or is marked deleted. Cube.js
                // may still hold rows for such plans.
                heatMaps = heatMaps.Where(w => floorPlans.Any(a => a.Id == w.FloorplanId)).ToList();
                response.Status = 200;
                response.Message = "OK";
                response.Data = new
                {
                    DateTime = day.ToString("yyyy-MM-dd"),
                    FloorPlanHeatMaps = heatMaps
                };
            }
            catch (Exception ex)
            {
                // The partly built response is reused, so Status, Error and Message describe the
                // failure instead of the exception being thrown.
                response.Status = 500;
                response.Error = ex.Message;
                response.Message = Utility.ProcessExceptionDetails(ex);
            }
            return response;
        }

        /// <summary>
        /// The heat map of a floor plan between two date times (filters floorplanid, startdatetime, enddatetime).
        /// </summary>
        public ApiResponse LoadHeatmapDataV2(JToken requestBody, string aToken)
        {
            ApiResponse response = new ApiResponse();
            try
            {
                // The islive filter is read but not used for heat maps.
                var (floorplanId, start, end, _) = ReadFilters(requestBody);
                response = LoadFloorPlanHeatMap(aToken, floorplanId, start, end);
            }
            catch (Exception ex)
            {
                response.Status = 500;
                response.Error = ex.Message;
                response.Message = Utility.ProcessExceptionDetails(ex);
            }
            return response;
        }

        /// <summary>
        /// The heat map of a floor plan on one day between two times of day (floorPlanId, selectedDate, startTime, endTime).
        /// </summary>
        public ApiResponse LoadHeatmapData(JToken requestBody, string aToken)
        {
            ApiResponse response = new ApiResponse();
            try
            {
                long floorplanId = requestBody["floorPlanId"].ToObject<long>();
                DateTime selectedDate = Convert.ToDateTime(requestBody["selectedDate"].ToString().Replace("T", " ").Replace("Z", "")).Date;
                TimeSpan startTime = TimeSpan.Parse(requestBody["startTime"].ToString());
                TimeSpan endTime = TimeSpan.Parse(requestBody["endTime"].ToString());
                // The two times of day are added to the selected date. For example, startTime
                // 09:00 and endTime 17:30 give that day from 09:00 to 17:30.
                response = LoadFloorPlanHeatMap(aToken, floorplanId, selectedDate + startTime, selectedDate + endTime);
            }
            catch (Exception ex)
            {
                response.Status = 500;
                response.Error = ex.Message;
                response.Message = Utility.ProcessExceptionDetails(ex);
            }
            return response;
        }

        /// <summary>
        /// The footfall counts of the spot areas (plot type 2) of a floor plan, as FloorPlanService counts them
        /// (filters floorplanid, startdatetime, enddatetime, islive).
        /// </summary>
        public ApiResponse LoadFootfallCountingData(JToken requestBody, string aToken)
        {
            ApiResponse response = new ApiResponse();
            try
            {
                var (floorplanId, start, end, isLive) = ReadFilters(requestBody);
                // Only plot type 2 areas count footfall. Their area ids are turned into distinct
                // strings for GetAreaSpotMap.
                List<string> footfallAreas = queryDataService.GetAreaPlotsWhere(w => w.FloorplanId == floorplanId && w.PlotType == 2).Select(s => s.AreaId.ToString()).Distinct().ToList();
                List<AreaSpotMap> areaSpotMaps = new List<AreaSpotMap>();
                // With no such areas the spot-map lookup is skipped, so the response holds an
                // empty list and a total of 0.
                if (footfallAreas.Any())
                {
                    areaSpotMaps = FloorPlanService.GetAreaSpotMap(aToken, floorplanId, footfallAreas, GetFloorPlanAreas(floorplanId), isLive, start, end);
                }
                response.Status = 200;
                response.Message = "OK";
                // The total reads SumPFC02 from only the first spot map in the returned order and
                // rounds it up, so 12.2 becomes 13. The spot maps themselves are sorted by time.
                response.Data = new
                {
                    TotalFootfallCount = (int)Math.Ceiling(areaSpotMaps.Take(1).Sum(s => s.SumPFC02)),
                    AreaSpotMaps = areaSpotMaps.OrderBy(o => o.DateTime).ToList()
                };
            }
            catch (Exception ex)
            {
                response.Status = 500;
                response.Error = ex.Message;
                response.Message = Utility.ProcessExceptionDetails(ex);
            }
            return response;
        }

        private ApiResponse LoadFloorPlanHeatMap(string aToken, long floorplanId, DateTime start, DateTime end)
        {
            // A single equals filter narrows the cube query to this floor plan; Cube.js filter
            // values are passed as strings.
            var filters = new List<object>
            {
                new { member = HeatMapCube + ".FloorplanId", @operator = "equals", values = new List<string> { floorplanId.ToString() } }
            };
            // When the cube returns no rows, an empty heat map for the plan stands in, so callers
            // still get a HeatPoints list and a default MaxValue.
            FloorPlanHeatMap heatMap = GetHeatMaps(aToken, false, filters, start, end).FirstOrDefault()
                ?? new FloorPlanHeatMap { FloorplanId = floorplanId, HeatPoints = new List<HeatPoint>() };
            return new ApiResponse
            {
                Status = 200,
                Message = "OK",
                Data = new
                {
                    FloorPlanAreas = GetFloorPlanAreas(floorplanId),
                    heatMap.MaxValue,
                    heatMap.HeatPoints
                }
            };
        }

        /// <summary>
        /// The layout of the floor plan (its JSON when it has spots, else "").
        /// </summary>
        private string GetFloorPlanAreas(long floorplanId)
        {
            // Takes the first non-deleted plan with this id; a deleted or unknown id leads to the
            // empty-string result below.
            SiteFloorplanDetails floorPlan = queryDataService.GetSiteFloorplanDetailsWhere(w => w.Id == floorplanId && w.IsDeleted == false).FirstOrDefault();
            // The stored text is parsed as JSON, and the layout is returned only when it has a
            // non-empty "spots" token.
            if (!floorPlan.IsNullOrEmpty() && !floorPlan.FloorplanData.IsNullOrEmpty() && !JsonConvert.DeserializeObject<JToken>(floorPlan.FloorplanData)["spots"].IsNullOrEmpty())
            {
                // The layout is stored HTML-encoded, so it is decoded before it is returned.
                return HttpUtility.HtmlDecode(floorPlan.FloorplanData);
            }
            return "";
        }

        /// <summary>
        /// The heat points of each floor plan the filters select, summed over [start, end).
        /// </summary>
        internal static List<FloorPlanHeatMap> GetHeatMaps(string aToken, bool bypassToken, List<object> filters, DateTime start, DateTime end)
        {
            // With these dimensions, each cube row is one device's count at one X/Y point of one
            // floor plan.
            var dimensions = new List<string>
            {
                HeatMapCube + ".FloorplanId", HeatMapCube + ".CompanyId", HeatMapCube + ".BranchId",
                HeatMapCube + ".DeviceSerial", HeatMapCube + ".X", HeatMapCube + ".Y"
            };
            var measures = new List<string> { HeatMapCube + ".Count" };
            // No granularity is set, so the time dimension only bounds the rows. Subtracting 1 ms
            // makes the end exclusive: the range day to day + 1 becomes 00:00:00.000 through
            // 23:59:59.999 of that day.
            var timeDimensions = new List<object>
            {
                new
                {
                    dimension = HeatMapCube + ".Time",
                    dateRange = new List<string> { start.ToString("yyyy-MM-ddTHH:mm:ss.fff"), end.AddMilliseconds(-1).ToString("yyyy-MM-ddTHH:mm:ss.fff") }
                }
            };
            var cubeResponse = DashboardService.CallCubeJsAPI(aToken, bypassToken, HeatMapCube, dimensions, measures, filters, timeDimensions);
            // Only the data array of the first result set is read.
            JToken rows = JsonConvert.DeserializeObject<JToken>(cubeResponse.Content)["results"][0]["data"];
            // Rows are grouped per floor plan, company and branch, but points are not merged: the
            // same X/Y seen by two devices stays as two entries. MaxValue is the largest single
            // point value, so values 3, 7 and 5 give 7. Ordering by FloorplanId fixes which map
            // FirstOrDefault returns.
            return rows.Select(row => new
            {
                FloorplanId = (long)DashboardService.IsNullOrEmptyWithDefaultValue<long>("FloorplanId", row, HeatMapCube),
                CompanyId = (long)DashboardService.IsNullOrEmptyWithDefaultValue<long>("CompanyId", row, HeatMapCube),
                BranchId = (long)DashboardService.IsNullOrEmptyWithDefaultValue<long>("BranchId", row, HeatMapCube),
                Point = new HeatPoint
                {
                    DeviceSerial = DashboardService.IsNullOrEmptyWithDefaultValue<string>("DeviceSerial", row, HeatMapCube),
                    X = DashboardService.IsNullOrEmptyWithDefaultValue<int>("X", row, HeatMapCube),
                    Y = DashboardService.IsNullOrEmptyWithDefaultValue<int>("Y", row, HeatMapCube),
                    Value = DashboardService.IsNullOrEmptyWithDefaultValue<double>("Count", row, HeatMapCube)
                }
            }).GroupBy(g => new { g.FloorplanId, g.CompanyId, g.BranchId }).Select(s => new FloorPlanHeatMap
            {
                FloorplanId = s.Key.FloorplanId,
                CompanyId = s.Key.CompanyId,
                BranchId = s.Key.BranchId,
                MaxValue = s.Max(m => m.Point.Value),
                HeatPoints = s.Select(p => p.Point).ToList()
            }).OrderBy(o => o.FloorplanId).ToList();
        }

        /// <summary>
        /// The floor plan, time range and islive of a request's query filters (floorplanid, startdatetime, enddatetime,
        /// islive), as FloorPlanService reads them: the first value of each, a floor plan not given is -1.
        /// </summary>
        private static (long FloorplanId, DateTime Start, DateTime End, bool IsLive) ReadFilters(JToken requestBody)
        {
            // -1 marks a request with no floorplanid filter; it is passed on as-is and matches no
            // real plan.
            long floorplanId = -1;
            string startDatestr = "";
            string endDatestr = "";
            bool isLive = false;
            // Member names are compared after trimming and lowercasing, so "FloorPlanId" and
            // "floorplanid" both match. If a member repeats, its last occurrence wins.
            JToken filters = requestBody["query"]["filters"];
            for (int i = 0; i < filters.Count(); i++)
            {
                switch (filters[i]["member"].ToString().Trim().ToLower())
                {
                    case "floorplanid":
                        floorplanId = filters[i]["values"][0].ToObject<long>();
                        break;
                    case "startdatetime":
                        // ToString(Formatting.None) yields the JSON text with its quotes. The
                        // quotes are stripped along with T and Z so Convert.ToDateTime can parse
                        // the value.
                        startDatestr = filters[i]["values"][0].ToString(Formatting.None).Replace("\"", "").Replace("T", " ").Replace("Z", "");
                        break;
                    case "enddatetime":
                        endDatestr = filters[i]["values"][0].ToString(Formatting.None).Replace("\"", "").Replace("T", " ").Replace("Z", "");
                        break;
                    case "islive":
                        // The explicit cast needs a JSON boolean value, not text such as "true".
                        isLive = (bool)filters[i]["values"][0];
                        break;
                }
            }
            // A missing start or end leaves an empty string, which Convert.ToDateTime rejects with
            // a FormatException, so the calling method answers 500.
            return (floorplanId, Convert.ToDateTime(startDatestr), Convert.ToDateTime(endDatestr), isLive);
        }
    }
}
