/*
 * Builds the occupancy heat-map data for one floorplan by querying a remote analytics service over
 * HTTP and reshaping the rows it returns. LoadOccupancyMapData reads its filters from the request
 * body and loads the floorplan's stored layout through QueryDataService. It then takes one of two
 * paths: a historic path that fetches 15-minute rows for a time window, or a live path that
 * fetches per-area thresholds and then the latest reading for each area. The historic path returns
 * one summary entry plus one entry per 15-minute slot; the live path returns a single merged
 * entry. Both paths produce the same response shape, and any exception becomes a 500 response
 * instead of propagating.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net;
using RestSharp;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using DataManagerAPI.Databases.RetailCamControlPanel;
using DataManagerAPI.Helpers;
using Newtonsoft.Json.Linq;
using DataManagerAPI.ViewModels;
using System.Threading;
using System.Web;
using ApiResponse = VelbeMex.ViewModel.ApiResponse;

namespace DataManagerAPI.Service
{
    /// <summary>
    /// Stateless apart from the query helper, so one instance can serve repeated calls; each call
    /// builds its own HTTP clients and lists.
    /// </summary>
    public class OccupancyMapService
    {
        /// <summary>
        /// Created in the constructor from the injected database context, and used here only to
        /// look up the floorplan row.
        /// </summary>
        private readonly QueryDataService queryDataService;
        public OccupancyMapService(RetailCamControlPanelContext retailCamControlPanelContext)
        {
            queryDataService = new QueryDataService(retailCamControlPanelContext);
        }

        /// <summary>
        /// Returns an ApiResponse whose Data holds MaxSumPSO05, MinSumPSO05 and a list of map
        /// entries ordered by their DateTime string. The token is forwarded unchanged as a Bearer
        /// header on every outgoing query.
        /// </summary>
        public ApiResponse LoadOccupancyMapData([FromBody] JToken requestBody, string encryptedAToken)
        {
            ApiResponse response = new ApiResponse();
            try
            {
                // Defaults for filters the body may omit. A missing startdatetime or enddatetime
                // leaves an empty string, which Convert.ToDateTime rejects, so the call ends in
                // the catch block. A missing floorplanid keeps -1 and is sent as the filter value.
                long floorplanId = -1;
                var startDatetime = "";
                var endDatetime = "";
                var isLive = false;

                // Expects body.query.filters to be an array of { member, values } objects. Only
                // the first element of each values array is read.
                JToken jsonFilter = requestBody["query"]["filters"];
                for (var i = 0; i < jsonFilter.Count(); i++)
                {
                    // Trimmed and lowercased, so "FloorplanId" and " floorPlanID " both match the
                    // cases below; unknown members are ignored. A repeated member overwrites the
                    // earlier value.
                    var member = jsonFilter[i]["member"].ToString().Trim().ToLower();
                    switch (member)
                    {
                        case "floorplanid":
                            floorplanId = jsonFilter[i]["values"][0].ToObject<long>();
                            break;
                        case "startdatetime":
                            // Serialising the token and stripping the quotes yields the raw date
                            // text, ready for Convert.ToDateTime below.
                            startDatetime = jsonFilter[i]["values"][0].ToString(Formatting.None).Replace("\"", "");
                            break;
                        case "enddatetime":
                            endDatetime = jsonFilter[i]["values"][0].ToString(Formatting.None).Replace("\"", "");
                            break;
                        case "islive":
                            // The explicit cast needs a JSON boolean, or a value Json.NET can
                            // convert to one; anything else throws and is reported as a 500.
                            isLive = (bool)jsonFilter[i]["values"][0];
                            break;
                    }
                }

                // Rounds the start up to the next 15-minute boundary (15 minutes is 9,000,000,000
                // ticks). For example, 10:07 becomes 10:15, while 10:15 stays 10:15, so a partly
                // covered first slot is skipped.
                var startTime = Convert.ToDateTime(startDatetime).ToUniversalTime();
                var start = (startTime.Ticks % TimeSpan.FromMinutes(15).Ticks) != 0 ? startTime.AddTicks(TimeSpan.FromMinutes(15).Ticks - (startTime.Ticks % TimeSpan.FromMinutes(15).Ticks)) : startTime;

                var endTime = Convert.ToDateTime(endDatetime).ToUniversalTime();
                // Rounds the end down to a 15-minute boundary by subtracting the remainder. For
                // example, 10:52 becomes 10:45 and 11:00 stays 11:00.
                var end = endTime.AddTicks(-(endTime.Ticks % TimeSpan.FromMinutes(15).Ticks));

                // Midnight at the start of the end date, found by formatting only the date part
                // and parsing it back.
                var dtE = Convert.ToDateTime(Convert.ToDateTime(end).ToUniversalTime().ToString("yyyy-MM-dd"));
                // If rounding left the end on the day's last slot, 23:45, the end moves to the
                // next midnight. For example, an end of 23:59 rounds to 23:45 and becomes 00:00 of
                // the next day. The slot loop and the query's upper bound then both include the
                // 23:45 slot.
                if (end.Equals((dtE + new TimeSpan(23, 45, 0))))
                {
                    end = dtE.AddDays(1);
                }

                // Endpoint of the analytics query service, shared by every request in both
                // branches.
                var baseUrl = FensaTix.Utility.TORTELIOUtility.GetProjectURL(8);
                List<OccupancyMap> occupanciesMap = new List<OccupancyMap>();
                string floorplanAreasString = "";

                // Only a non-deleted floorplan with the given id is considered. If none exists,
                // floorplanAreasString stays empty and the rest still runs.
                var floorplanArea = queryDataService.GetSiteFloorplanDetailsWhere(w => w.Id == floorplanId && w.IsDeleted == false).FirstOrDefault();
                // The layout JSON is kept only when it parses and has a non-empty "spots"
                // collection. The JSON is parsed twice here, once for each check, and invalid JSON
                // throws into the catch block.
                if (!floorplanArea.IsNullOrEmpty() && !floorplanArea.FloorplanData.IsNullOrEmpty() && !JsonConvert.DeserializeObject<JToken>(floorplanArea.FloorplanData)["spots"].IsNullOrEmpty() && JsonConvert.DeserializeObject<JToken>(floorplanArea.FloorplanData)["spots"].Count() > 0)
                {
                    // The stored layout is HTML-decoded and passed through as text; it is attached
                    // only to the summary entry.
                    floorplanAreasString = HttpUtility.HtmlDecode(floorplanArea.FloorplanData.ToString());
                }

                if (!isLive)
                {
                    // Historic query: every listed dimension of the 15-minute occupancy cube,
                    // restricted to one floorplan and to the rounded time window. No measures are
                    // requested, so every value arrives as a dimension column.
                    var bodyParams = new
                    {
                        queryType = "multi",
                        query = new
                        {
                            measures = new List<object>
            {
            },
                            dimensions = new List<string>
                            {
                                "site_area_occupancy_15minute.FloorplanId",
                                "site_area_occupancy_15minute.CompanyId",
                                "site_area_occupancy_15minute.BranchId",
                                "site_area_occupancy_15minute.AreaId",
                                "site_area_occupancy_15minute.AreaName",
                                "site_area_occupancy_15minute.FloorLevelAreaGroupId",
                                "site_area_occupancy_15minute.FloorLevelAreaGroupName",
                                "site_area_occupancy_15minute.SpaceTypeAreaGroupId",
                                "site_area_occupancy_15minute.SpaceTypeAreaGroupName",
                                "site_area_occupancy_15minute.PolygonId",
                                "site_area_occupancy_15minute.PolygonName",
                                "site_area_occupancy_15minute.PSO05",
                                "site_area_occupancy_15minute.PSO05_T2",
                                "site_area_occupancy_15minute.PSO05_T3",
                                "site_area_occupancy_15minute.SSO02",
                                "site_area_occupancy_15minute.SSU06",
                                "site_area_occupancy_15minute.SSU03",
                                "site_area_occupancy_15minute.AboveCapacityDuration",
                                "site_area_occupancy_15minute.Occupiedduration",
                                "site_area_occupancy_15minute.Duration",
                                "site_area_occupancy_15minute.Time"
                            },
                            filters = new List<object>
            {
                new
                {
                    // The id is sent as a string because the service's filter values are string
                    // lists.
                    member = "site_area_occupancy_15minute.FloorplanId",
                    @operator = "equals",
                    values = new List<string>
                    {
                        floorplanId.ToString()
                    }
                }
            },
                            timeDimensions = new List<object>
            {
                new
                {
                    // The range runs from the rounded start to one millisecond before the rounded
                    // end. For example, a window of 10:15 to 11:00 asks for 10:15:00.000 to
                    // 10:59:59.999, which covers the slots 10:15, 10:30 and 10:45.
                    dimension = "site_area_occupancy_15minute.Time",
                    dateRange = new List<string>(){start.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"), end.AddMilliseconds(-1).ToString("yyyy-MM-ddTHH:mm:ss.fffZ")},
                    granularity = "minute"
                }
            }
                        }
                    };
                    // Timeout -1 is passed to RestSharp rather than a duration in milliseconds.
                    var clientRequest = new RestClient(baseUrl);
                    clientRequest.Timeout = -1;
                    var request = new RestRequest(Method.POST);
                    request.AddHeader("Contant-Type", "application/json");
                    request.AddHeader("Authorization", "Bearer " + encryptedAToken);
                    // AddJsonBody serialises the anonymous object, so the property names above,
                    // including the escaped @operator, become the JSON keys.
                    request.AddJsonBody(bodyParams);
                    // Execute is synchronous, and with the Thread.Sleep in the polling loop it
                    // blocks the calling thread until the final answer arrives.
                    var responseRequest = clientRequest.Execute(request);

                    // While the service keeps answering 200 with a "Continue wait" error body, the
                    // same request is re-sent once a second. The loop has no retry count, so it
                    // repeats for as long as the service keeps sending that message.
                    while (responseRequest.StatusCode == System.Net.HttpStatusCode.OK && responseRequest.Content.Contains("{\"error\":\"Continue wait\""))
                    {
                        Thread.Sleep(1000);
                        responseRequest = clientRequest.Execute(request);
                    }

                    // Any final status other than 200 becomes an exception, which the catch block
                    // turns into a 500 response. The transport error text is used, not the
                    // response body.
                    if (!(responseRequest.StatusCode == HttpStatusCode.OK))
                    {
                        throw new Exception("CubeJs: " + responseRequest.ErrorMessage);
                    }
                    List<OccupancyData> occupancyDatas = new List<OccupancyData>();
                    Dictionary<string, List<string>> dt = new Dictionary<string, List<string>>();
                    // Only the first result set is read; its data array holds one object per row,
                    // keyed by the full "cube.dimension" names.
                    var data = JsonConvert.DeserializeObject<JToken>(responseRequest.Content)["results"][0]["data"];

                    for (var i = 0; i < data.Count(); i++)
                    {
                        var dy = data[i]["site_area_occupancy_15minute.Time"].ToString(Formatting.None).Replace("\"", "") + "Z";

                        if (dt.ContainsKey(dy))
                            continue;
                        else
                        {
                            // The area and group names and the polygon fields are HTML-decoded.
                            // The two threshold columns may be JSON null and then become 0. The
                            // other numeric columns are read directly.
                            occupancyDatas.Add(new OccupancyData
                            {
                                AreaId = data[i]["site_area_occupancy_15minute.AreaId"].ToObject<long>(),
                                AreaName = HttpUtility.HtmlDecode(data[i]["site_area_occupancy_15minute.AreaName"].ToString()),
                                FloorLevelAreaGroupId = data[i]["site_area_occupancy_15minute.FloorLevelAreaGroupId"].ToObject<long>(),
                                FloorLevelAreaGroupName = HttpUtility.HtmlDecode(data[i]["site_area_occupancy_15minute.FloorLevelAreaGroupName"].ToString()),
                                SpaceTypeAreaGroupId = data[i]["site_area_occupancy_15minute.SpaceTypeAreaGroupId"].ToObject<long>(),
                                SpaceTypeAreaGroupName = HttpUtility.HtmlDecode(data[i]["site_area_occupancy_15minute.SpaceTypeAreaGroupName"].ToString()),
                                PolygonId = HttpUtility.HtmlDecode(data[i]["site_area_occupancy_15minute.PolygonId"].ToString()),
                                PolygonName = HttpUtility.HtmlDecode(data[i]["site_area_occupancy_15minute.PolygonName"].ToString()),
                                PSO05 = data[i]["site_area_occupancy_15minute.PSO05"].ToObject<double>(),
                                PSO05_T2 = (data[i]["site_area_occupancy_15minute.PSO05_T2"]).Type == JTokenType.Null ? 0 : data[i]["site_area_occupancy_15minute.PSO05_T2"].ToObject<double>(),
                                PSO05_T3 = (data[i]["site_area_occupancy_15minute.PSO05_T3"]).Type == JTokenType.Null ? 0 : data[i]["site_area_occupancy_15minute.PSO05_T3"].ToObject<double>(),
                                SSO02 = data[i]["site_area_occupancy_15minute.SSO02"].ToObject<double>(),
                                SSU06 = data[i]["site_area_occupancy_15minute.SSU06"].ToObject<double>(),
                                SSU03 = data[i]["site_area_occupancy_15minute.SSU03"].ToObject<double>(),
                                AboveCapacityDuration = data[i]["site_area_occupancy_15minute.AboveCapacityDuration"].ToObject<double>(),
                                Occupiedduration = data[i]["site_area_occupancy_15minute.Occupiedduration"].ToObject<double>(),
                                Duration = data[i]["site_area_occupancy_15minute.Duration"].ToObject<double>(),
                                Time = DateTime.Parse(data[i]["site_area_occupancy_15minute.Time"].ToString(Formatting.None).Replace("\"", "")).ToString("yyyy-MM-ddTHH:mm:ss") + "Z"
                            });
                        }
                    }

                    // Collapses all time slots into one row per area and group key. PSO05 and the
                    // thresholds are averaged. SSO02 is the ratio of average PSO05 to average
                    // PSO05_T2 as a percentage; for example, averages of 4 and 8 give 50. SSU06
                    // and SSU03 are total above-capacity and occupied durations over total
                    // duration, as percentages; for example, 450 of 900 gives 50. These are double
                    // divisions, so a zero denominator gives Infinity or NaN, not an exception.
                    List<OccupancySummaryMaps> occupancySummaryMaps = occupancyDatas.GroupBy(t => new { t.AreaId, t.AreaName, t.FloorLevelAreaGroupId, t.FloorLevelAreaGroupName, t.SpaceTypeAreaGroupId, t.SpaceTypeAreaGroupName }).Select(saom => new OccupancySummaryMaps
                    {
                        AreaId = saom.First().AreaId,
                        AreaName = saom.First().AreaName,
                        SpaceTypeAreaGroupId = saom.First().SpaceTypeAreaGroupId,
                        SpaceTypeAreaGroupName = saom.First().SpaceTypeAreaGroupName,
                        PolygonId = saom.First().PolygonId,
                        PolygonName = saom.First().PolygonName,
                        PSO05 = saom.Average(c => c.PSO05),
                        PSO05_T2 = saom.Average(c => c.PSO05_T2),
                        PSO05_T3 = saom.Average(c => c.PSO05_T3),
                        SSO02 = (saom.Average(c => c.PSO05) / saom.Average(c => c.PSO05_T2  )) * 100,
                        SSU06 = saom.Sum(c => c.AboveCapacityDuration) / saom.Sum(c => c.Duration) * 100,
                        SSU03 = saom.Sum(c => c.Occupiedduration) / saom.Sum(c => c.Duration) * 100,
                    }).ToList();

                    // The summary entry uses the Unix epoch as its DateTime, so after the string
                    // ordering at the end it always comes before every real slot. It is also the
                    // only historic entry that carries the floorplan layout.
                    occupanciesMap.Add(new OccupancyMap
                    {
                        DateTime = "1970-01-01T00:00:00Z",
                        SumPSO05 = occupancySummaryMaps.Sum(c => c.PSO05),
                        FloorPlanAreas = floorplanAreasString,
                        OccupancyData = occupancySummaryMaps.Select(saom => new OccupancyData
                        {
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
                    }
                    );

                    // Adds one entry per 15-minute slot from the rounded start up to, but not
                    // including, end. For example, 10:15 to 11:00 yields 10:15, 10:30 and 10:45. A
                    // do-while always emits at least one slot, even when start is not before end.
                    // Slots with no rows get an empty list and a sum of 0.
                    do
                    {
                        occupanciesMap.Add(new OccupancyMap
                        {
                            DateTime = start.ToString("yyyy-MM-ddTHH:mm:ssZ"),
                            SumPSO05 = occupancyDatas.Where(w => w.Time.Equals(start.ToString("yyyy-MM-ddTHH:mm:ssZ"))).Sum(r => r.PSO05),
                            OccupancyData = occupancyDatas.Where(w => w.Time.Equals(start.ToString("yyyy-MM-ddTHH:mm:ssZ"))).ToList(),
                        });

                        start = start.AddMinutes(15);
                    } while (start < end);
                }
                else
                {
                    // Live path, first query: per-area data and the two threshold columns from the
                    // threshold view for this floorplan, with no time range.
                    var bodyParams2 = new
                    {
                        queryType = "multi",
                        query = new
                        {
                            measures = new List<object>(),
                            dimensions = new List<string>
                            {
                                "area_occupancy_threshold_view.FloorplanId",
                                "area_occupancy_threshold_view.CompanyId",
                                "area_occupancy_threshold_view.BranchId",
                                "area_occupancy_threshold_view.AreaId",
                                "area_occupancy_threshold_view.AreaName",
                                "area_occupancy_threshold_view.FloorLevelAreaGroupId",
                                "area_occupancy_threshold_view.FloorLevelAreaGroupName",
                                "area_occupancy_threshold_view.SpaceTypeAreaGroupId",
                                "area_occupancy_threshold_view.SpaceTypeAreaGroupName",
                                "area_occupancy_threshold_view.PolygonId",
                                "area_occupancy_threshold_view.PolygonName",
                                "area_occupancy_threshold_view.PSO05_T2",
                                "area_occupancy_threshold_view.PSO05_T3"
                            },
                            filters = new List<object>
                            {
                                new {
                                    member = "area_occupancy_threshold_view.FloorplanId",
                                    @operator = "equals",
                                    values = new List<string>{floorplanId.ToString() }
                                }
                            },
                            timeDimensions = new List<object>()
                        }
                    };
                    var clientRequest2 = new RestClient(baseUrl);
                    clientRequest2.Timeout = -1;
                    var request2 = new RestRequest(Method.POST);
                    request2.AddHeader("Contant-Type", "application/json");
                    request2.AddHeader("Authorization", "Bearer " + encryptedAToken);
                    request2.AddJsonBody(bodyParams2);
                    var responseRequest2 = clientRequest2.Execute(request2);

                    // Same polling and failure handling as the historic request.
                    while (responseRequest2.StatusCode == System.Net.HttpStatusCode.OK && responseRequest2.Content.Contains("{\"error\":\"Continue wait\""))
                    {
                        Thread.Sleep(1000);
                        responseRequest2 = clientRequest2.Execute(request2);
                    }

                    if (!(responseRequest2.StatusCode == HttpStatusCode.OK))
                    {
                        throw new Exception("CubeJs: " + responseRequest2.ErrorMessage);
                    }

                    List<OccupancyData> dataThreshold = new List<OccupancyData>();

                    var data = JsonConvert.DeserializeObject<JToken>(responseRequest2.Content)["results"][0]["data"];

                    for (var i = 0; i < data.Count(); i++)
                    {
                        // Each field is read through
                        // DashboardService.IsNullOrEmptyWithDefaultValue, which is given the
                        // property name, the row and the view name. Text fields are then
                        // HTML-decoded as on the historic path.
                        dataThreshold.Add(new OccupancyData
                        {
                            AreaId = DashboardService.IsNullOrEmptyWithDefaultValue<long>(nameof(OccupancyData.AreaId), data[i], "area_occupancy_threshold_view"),
                            AreaName = HttpUtility.HtmlDecode(DashboardService.IsNullOrEmptyWithDefaultValue<string>(nameof(OccupancyData.AreaName), data[i], "area_occupancy_threshold_view")),
                            FloorLevelAreaGroupId = DashboardService.IsNullOrEmptyWithDefaultValue<long>(nameof(OccupancyData.FloorLevelAreaGroupId), data[i], "area_occupancy_threshold_view"),
                            FloorLevelAreaGroupName = HttpUtility.HtmlDecode(DashboardService.IsNullOrEmptyWithDefaultValue<string>(nameof(OccupancyData.FloorLevelAreaGroupName), data[i], "area_occupancy_threshold_view")),
                            SpaceTypeAreaGroupId = DashboardService.IsNullOrEmptyWithDefaultValue<long>(nameof(OccupancyData.SpaceTypeAreaGroupId), data[i], "area_occupancy_threshold_view"),
                            SpaceTypeAreaGroupName = HttpUtility.HtmlDecode(DashboardService.IsNullOrEmptyWithDefaultValue<string>(nameof(OccupancyData.SpaceTypeAreaGroupName), data[i], "area_occupancy_threshold_view")),
                            PolygonId = HttpUtility.HtmlDecode(DashboardService.IsNullOrEmptyWithDefaultValue<string>(nameof(OccupancyData.PolygonId), data[i], "area_occupancy_threshold_view")),
                            PolygonName = HttpUtility.HtmlDecode(DashboardService.IsNullOrEmptyWithDefaultValue<string>(nameof(OccupancyData.PolygonName), data[i], "area_occupancy_threshold_view")),
                            PSO05_T2 = DashboardService.IsNullOrEmptyWithDefaultValue<double>(nameof(OccupancyData.PSO05_T2), data[i], "area_occupancy_threshold_view"),
                            PSO05_T3 = DashboardService.IsNullOrEmptyWithDefaultValue<double>(nameof(OccupancyData.PSO05_T3), data[i], "area_occupancy_threshold_view"),
                        });
                    }

                    // Stays empty when the floorplan has no threshold rows. In that case no live
                    // query is sent, and the single returned entry has an empty list and a sum of
                    // 0.
                    List<OccupancyData> occupancyDatas = new List<OccupancyData>();
                    if (dataThreshold.Count() != 0)
                    {
                        // The area ids are turned into strings because the filter's values list
                        // below is a list of strings. Duplicate ids are kept as they are.
                        var areaIds = new List<string>();

                        foreach (var areaId in dataThreshold.Select(s => s.AreaId).ToList())
                        {
                            areaIds.Add(areaId.ToString());
                        }

                        // Second live query: readings for all the collected area ids at once,
                        // filtered on Type "3" and RowNumber "1" as well. An "equals" filter with
                        // several values matches any of them.
                        var bodyParams = new
                        {
                            queryType = "multi",
                            query = new
                            {
                                measures = new List<object>(),
                                dimensions = new List<string>
                                {
                                    "site_area_occupancy_live.Type",
                                    "site_area_occupancy_live.TypeId",
                                    "site_area_occupancy_live.OutputTopicName",
                                    "site_area_occupancy_live.PSO05",
                                    "site_area_occupancy_live.Time",
                                    "site_area_occupancy_live.RowNumber"
                                },
                                filters = new List<object>
                                {
                                    new {
                                        member = "site_area_occupancy_live.TypeId",
                                        @operator = "equals",
                                        values = areaIds
                                    },
                                    new {
                                        member = "site_area_occupancy_live.Type",
                                        @operator = "equals",
                                        values = new List<string>{"3"}
                                    },
                                    new {
                                        member = "site_area_occupancy_live.RowNumber",
                                        @operator = "equals",
                                        values = new List<string>{"1"}
                                    }
                                },
                                timeDimensions = new List<object>()
                            }
                        };
                        var clientRequest = new RestClient(baseUrl);
                        clientRequest.Timeout = -1;
                        var request = new RestRequest(Method.POST);
                        request.AddHeader("Contant-Type", "application/json");
                        request.AddHeader("Authorization", "Bearer " + encryptedAToken);
                        request.AddJsonBody(bodyParams);
                        var responseRequest = clientRequest.Execute(request);

                        while (responseRequest.StatusCode == System.Net.HttpStatusCode.OK && responseRequest.Content.Contains("{\"error\":\"Continue wait\""))
                        {
                            Thread.Sleep(1000);
                            responseRequest = clientRequest.Execute(request);
                        }

                        if (!(responseRequest.StatusCode == HttpStatusCode.OK))
                        {
                            throw new Exception("CubeJs: " + responseRequest.ErrorMessage);
                        }

                        List<OccupancyData> occupliveancyDatas = new List<OccupancyData>();

                        var data2 = JsonConvert.DeserializeObject<JToken>(responseRequest.Content)["results"][0]["data"];

                        for (var i = 0; i < data2.Count(); i++)
                        {
                            // Only the area id, PSO05 and the raw time, with a Z appended, are
                            // taken from each live row; all names come from the threshold rows in
                            // the join below.
                            occupliveancyDatas.Add(new OccupancyData
                            {
                                AreaId = data2[i]["site_area_occupancy_live.TypeId"].ToObject<long>(),
                                PSO05 = data2[i]["site_area_occupancy_live.PSO05"].ToObject<double>(),
                                Time = data2[i]["site_area_occupancy_live.Time"].ToString(Formatting.None).Replace("\"", "") + "Z"
                            });
                        }

                        // Inner join on area id. A live row with no matching threshold row is
                        // dropped, and an area listed twice among the thresholds produces two
                        // merged rows. SSO02 is the live value as a percentage of PSO05_T2, and a
                        // zero threshold gives Infinity or NaN.
                        var merged = occupliveancyDatas.Join(dataThreshold, l => l.AreaId, t => t.AreaId, (live, threshold) => new OccupancyData
                        {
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
                            SSO02 = (live.PSO05 / threshold.PSO05_T2) * 100,
                            SSU06 = (live.PSO05 >= 1 ? 900 : 0) / 900 * 100,
                            SSU03 = (live.PSO05 > threshold.PSO05_T2 ? 900 : 0) / 900 * 100,
                            Time = live.Time
                        }).ToList();

                        occupancyDatas = merged;
                    }

                    // The live path returns a single epoch-dated entry holding all merged rows and
                    // the floorplan layout.
                    occupanciesMap.Add(new OccupancyMap
                    {
                        DateTime = "1970-01-01T00:00:00Z",
                        SumPSO05 = occupancyDatas.Sum(r => r.PSO05),
                        FloorPlanAreas = floorplanAreasString,
                        OccupancyData = occupancyDatas
                    }
                    );
                }

                // GetHashCode on the enum yields its underlying number, so Status is 200 here and
                // 500 in the catch block.
                response.Status = HttpStatusCode.OK.GetHashCode();
                response.Message = "OK";
                // Max and Min cannot see an empty list, because both branches always add at least
                // one entry. On the historic path they include the summary entry as well as the
                // slots.
                response.Data = new
                {
                    MaxSumPSO05 = occupanciesMap.Max(r => r.SumPSO05),
                    MinSumPSO05 = occupanciesMap.Min(r => r.SumPSO05),
                    OccupancyMap = occupanciesMap.Select(r => new
                    {
                        r.DateTime,
                        r.SumPSO05,
                        r.FloorPlanAreas,
                        OccupancyData = r.OccupancyData.Select(o => new
                        {
                            o.AreaId,
                            o.AreaName,
                            o.SpaceTypeAreaGroupId,
                            o.SpaceTypeAreaGroupName,
                            o.PolygonId,
                            o.PolygonName,
                            o.PSO05,
                            o.PSO05_T2,
                            o.PSO05_T3,
                            o.SSO02,
                            o.SSU06,
                            o.SSU03
                        })
                    }).OrderBy(o => o.DateTime).ToList()
                };
            }
            catch (Exception ex)
            {
                // Every failure, including bad filters, invalid JSON and service errors, is
                // returned this way instead of being thrown to the caller.
                response.Status = HttpStatusCode.InternalServerError.GetHashCode();
                response.Error = ex.Message;
                // Message gets the formatted exception details from the shared Utility helper,
                // while Error keeps the bare exception message.
                response.Message = Utility.ProcessExceptionDetails(ex);
            }
            return response;
        }
    }
}
