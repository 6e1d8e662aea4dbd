/*
 * Builds per-stop bus counting records and publishes them to a Kafka topic. GetFactData picks
 * branches in one of two ways: from the serials it is given, or from branches whose completed day
 * ended in the last processed hour. It then joins bus site views, trip links, stop links, trips,
 * branches and ticket sales from queryDataService with GPS and counting rows fetched from Druid.
 * Each stop of each matched trip becomes one JSON record. The records are produced together only
 * after both Druid queries succeed.
 */
#pragma warning disable S1104 // Fields should not have public accessibility

using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Collections.Concurrent;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using AutoMapper;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Configuration;
using Microsoft.EntityFrameworkCore;
using DataManagerAPI.Databases.RetailCamControlPanel;
using DataManagerAPI.ViewModels;
using DataManagerAPI.Helpers;
using NodaTime;

namespace DataManagerAPI.Service
{
    public partial class DataRetrieverService
    {
        /// <summary>
        /// Builds one record per stop of each bus trip for branches whose day is done, then
        /// publishes them all to the "aggregated-bus-counting-data" stream. It returns false, and
        /// publishes nothing, when a Druid query fails.
        /// </summary>
        public async Task<bool> GetFactData(List<string> serialsUpdatedBusBusTripLink)
        {
            List<BranchCurrentLocalTimeInfo> branchCurrentLocalTimeInfo_list = new List<BranchCurrentLocalTimeInfo>();
            List<string> busCountingResults = new List<string>();
            var busGPSDataList = new List<BusGPSData>();
            var busCountingDatas = new List<BusCountingData>();

            // Set only when the given serials resolve to at least one branch; otherwise the
            // completed-day lookup below chooses the branches.
            var isBranchIDToPostProcessProvided = false;

            if (serialsUpdatedBusBusTripLink != null && serialsUpdatedBusBusTripLink.Count > 0)
            {
                // Serials are mapped to branch ids through the bus site views, so only serials
                // that have a site view row count.
                var branchIDToBeProcessed = this.queryDataService.GetBusSiteIdViews(w => serialsUpdatedBusBusTripLink.Contains(w.Serial)).Select(s => s.BranchId).ToList();
                if (branchIDToBeProcessed != null && branchIDToBeProcessed.Count > 0)
                {
                    branchCurrentLocalTimeInfo_list = this.queryDataService.GetBranchCurrentLocalTimeInfo(w => branchIDToBeProcessed.Contains(w.BranchId)).ToList();

                    isBranchIDToPostProcessProvided = true;
                }
            }

            if (!isBranchIDToPostProcessProvided)
            {
                var branchCurrentLocalTimeInfo_list_temp = this.queryDataService.GetBranchCurrentLocalTimeInfo(w => w.CompletedDay == 1).ToList();
                // Keeps completed-day branches whose LastHourEndTime has the same date and hour as
                // the parsed EndTime, so a branch is picked up in the hour its day closes.
                branchCurrentLocalTimeInfo_list = branchCurrentLocalTimeInfo_list_temp.Where(w => w.LastHourEndTime.Value.Date == DateTime.Parse(w.EndTime).Date && w.LastHourEndTime.Value.Hour == DateTime.Parse(w.EndTime).Hour).ToList();
            }

            // With no branch to process there is nothing to publish (Min and Max below need one).
            if (branchCurrentLocalTimeInfo_list.Count == 0) return true;
            var BranchIDToPostProcess = branchCurrentLocalTimeInfo_list.Select(s => s.BranchId);
            // The day range spans every selected branch's completed date: the earliest date
            // inclusive, and the day after the latest date exclusive.
            var processStartDateTime_Inclusive = branchCurrentLocalTimeInfo_list.Min(m => m.CompletedValueTimestamp.Value.Date);
            var processEndDateTime_Exclusive = branchCurrentLocalTimeInfo_list.Max(m => m.CompletedValueTimestamp.Value.Date).AddDays(1);

            var dbBusSiteIdView_list = this.queryDataService.GetBusSiteIdViews(w => w.BranchId != null && BranchIDToPostProcess.Contains(w.BranchId.Value)).ToList();

            // Lower-cased keys of serial plus completed date as yyyyMMdd, one per bus of each
            // selected branch, used to match trip links to the right day.
            var serialWithDate = branchCurrentLocalTimeInfo_list.Join(dbBusSiteIdView_list, branchToPostProcess => branchToPostProcess.BranchId, busSiteID => busSiteID.BranchId, (branchToPostProcess, busSiteID) => (busSiteID.Serial + "_" + branchToPostProcess.CompletedValueTimestamp.Value.ToString("yyyyMMdd")).ToLower());

            // Links are first narrowed in the query by start date only; the exact serial-and-day
            // match against serialWithDate is done in memory on the next line.
            var dbBusBusTripLink_query_list = this.queryDataService.GetBusBusTripLinks(w => w.Serial != null && w.Date >= processStartDateTime_Inclusive).ToList();
            var dbBusBusTripLink_list = dbBusBusTripLink_query_list.Where(w => serialWithDate.Contains((w.Serial + "_" + w.Date.ToString("yyyyMMdd")).ToLower())).ToList();


            var busTripIDList = dbBusBusTripLink_list.Select(s => s.BusTripId).ToList();
            var serial_List = dbBusBusTripLink_list.Select(s => s.Serial).ToList();

            // Stop links of the matched trips, with those whose scheduled start is at or before a
            // fixed cutoff left out.
            var dbBusTripStationLinks_list_02 = this.queryDataService.GetBusTripStationLinks(w => busTripIDList.Contains(w.BusTripId) && w.ScheduledStartTime > new DateTime(2000, 1, 1, 0, 0, 0));

            var dbFfbranches_list = this.queryDataService.GetFfbranchesWhere(w => BranchIDToPostProcess.Contains(w.Id));
            var dbBusTrip_list = this.queryDataService.GetBusTrips(w => busTripIDList.Contains(w.Id));
            // Ticket sales are limited to the matched trips and to sale dates inside the processed
            // day range.
            var dbBusTicketSalesDatas = this.queryDataService.GetBusTicketSalesDatas(w => w.TicketSoldDateTime.Date >= processStartDateTime_Inclusive && w.TicketSoldDateTime.Date < processEndDateTime_Exclusive && busTripIDList.Contains(w.BusTripId));

            // Druid SQL for GPS points that have a nearest station, limited by day to the same
            // half-open date range.
            string GPSQUERYSTR = "{\r\n                            \n    \"query\" : \"SELECT CameraSerial, NearestStationId, TIME_PARSE(LocalDateTime) as LocalDateTime, NearestStationDist FROM \\\"pinot-busgpsprocesseddatanew\\\" WHERE NearestStationId IS NOT NULL AND DATE_TRUNC('day',TIME_PARSE(LocalDateTime)) >= TIME_PARSE('" + processStartDateTime_Inclusive.ToString("yyyy-MM-dd") + "') AND DATE_TRUNC('day',TIME_PARSE(LocalDateTime)) < TIME_PARSE('" + processEndDateTime_Exclusive.ToString("yyyy-MM-dd") + "')\"\n}";

            var druidBusGPS_results = await Utility.QueryDruidAsyc(GPSQUERYSTR);


            // A successful query with an empty message leaves the GPS list empty; a failed one
            // ends the method before anything is produced.
            if (druidBusGPS_results.IsSuccessful && !string.IsNullOrEmpty(druidBusGPS_results.Message))
            {
                busGPSDataList = JsonConvert.DeserializeObject<List<BusGPSData>>(druidBusGPS_results.Message);
            }
            else if (!druidBusGPS_results.IsSuccessful) return false;

            // Counting rows for the selected branches with IsOperating true and AreaId -1, limited
            // by OperateDate to the same date range.
            string COUNTINGQUERYSTR = "{\r\n                            \n    \"query\" : \"SELECT BranchId, CompanyId, FC01_1, FC02_1, SO01_1, __time as LocalDateTime FROM \\\"site-area-1m-data\\\" WHERE BranchId IN ('" + string.Join("','", BranchIDToPostProcess) + "') AND IsOperating=TRUE AND AreaId=-1 AND DATE_TRUNC('day',TIME_PARSE(OperateDate)) >= TIME_PARSE('" + processStartDateTime_Inclusive.ToString("yyyy-MM-dd") + "') AND DATE_TRUNC('day',TIME_PARSE(OperateDate)) < TIME_PARSE('" + processEndDateTime_Exclusive.ToString("yyyy-MM-dd") + "')\"\n}";

            var druidBusCounting_results = await Utility.QueryDruidAsyc(COUNTINGQUERYSTR);

            if (druidBusCounting_results.IsSuccessful && !string.IsNullOrEmpty(druidBusCounting_results.Message))
            {
                busCountingDatas = JsonConvert.DeserializeObject<List<BusCountingData>>(druidBusCounting_results.Message);
            }
            else if (!druidBusCounting_results.IsSuccessful) return false;


            // One pass per matched trip link; each stop of that trip yields one record.
            foreach (var busTrip in dbBusBusTripLink_list)
            {
                var riptripidtostring = busTrip.BusTripId.ToString();
                // Running occupancy carried from stop to stop within this trip, starting again at
                // zero for each trip.
                long previousBusTripFinalSO = 0;

                var dbBusTripStationLinks_list = dbBusTripStationLinks_list_02.Where(w => w.BusTripId == busTrip.BusTripId);
                // A trip with no stop links has no stop to publish (Min and Max below need one).
                if (!dbBusTripStationLinks_list.Any()) continue;

                var busSiteID = dbBusSiteIdView_list.Where(w => w.Serial == busTrip.Serial).FirstOrDefault();
                // Route id upper-cased as a string to match the casing of the other ids in the
                // record.
                var busRouteId = dbBusTrip_list.Where(w => w.Id == busTrip.BusTripId).FirstOrDefault().BusRouteId.ToString().ToUpper();



                string serialToGetData = busSiteID.Serial;
                DateTime thisTripStartTime = busTrip.Date;
                thisTripStartTime = thisTripStartTime.Date;
                // The trip window runs from the earliest stop time minus 30 minutes to the latest
                // stop time plus 30 minutes, placed on the trip's date. Example: stops at 08:10
                // and 09:40 give a window from 07:40 to 10:10.
                thisTripStartTime = thisTripStartTime.Add(dbBusTripStationLinks_list.Min(m => m.ScheduledStartTime).TimeOfDay);
                thisTripStartTime = thisTripStartTime.AddMinutes(-30);
                
                DateTime thisTripEndTime = busTrip.Date;
                thisTripEndTime = thisTripEndTime.Date;
                thisTripEndTime = thisTripEndTime.Add(dbBusTripStationLinks_list.Max(m => m.ScheduledStartTime).TimeOfDay);
                thisTripEndTime = thisTripEndTime.AddMinutes(30);

                // Two specific serials are replaced before GPS rows are matched by CameraSerial.
                if (serialToGetData == "1000000060da8335")
                {
                    serialToGetData = "10000008f7c6c47";
                }
                if (serialToGetData == "100000009290fdd1")
                {
                    serialToGetData = "10000000f7677575";
                }

                foreach (var busStation in dbBusTripStationLinks_list)
                {
                    var gpsInfo = new BusData();
                    // GPS rows for this camera whose nearest station is this stop and whose time
                    // falls inside the trip window; station ids are compared upper-cased.
                    var temp = busGPSDataList.Where(w => w.CameraSerial == serialToGetData && w.NearestStationId == busStation.BusStationId.ToString().ToUpper() && w.LocalDateTime >= thisTripStartTime && w.LocalDateTime < thisTripEndTime).ToList();

                    // Moves the stop's scheduled time onto the trip date, keeping only its time of
                    // day; this changes the stop link object itself.
                    busStation.ScheduledStartTime = busTrip.Date.Date.Add(busStation.ScheduledStartTime.TimeOfDay);

                    // Without GPS rows the arrival and leaving times default to 30 seconds either
                    // side of the scheduled time.
                    DateTime actualArrivalTime = busStation.ScheduledStartTime.AddSeconds(-30);
                    DateTime actualLeavingTime = busStation.ScheduledStartTime.AddSeconds(30);

                    if (temp.Count > 0)
                    {
                        // With GPS rows, the first and last GPS times at the stop are taken as
                        // arrival and leaving.
                        actualArrivalTime = temp.Min(m => m.LocalDateTime);
                        actualLeavingTime = temp.Max(m => m.LocalDateTime);
                    }

                    // Counting rows for the bus's branch inside the trip window; the filter does
                    // not depend on the stop.
                    var fc012 = busCountingDatas.Where(w => w.BranchId == busSiteID.BranchId.ToString() && w.LocalDateTime >= thisTripStartTime && w.LocalDateTime < thisTripEndTime).ToList();
                    var dbBusTicketSalesData = dbBusTicketSalesDatas.Where(w => w.BusStationId == busStation.BusStationId).ToList();

                    gpsInfo.BusId = busSiteID.BusId.ToString().ToUpper();
                    gpsInfo.BranchId = busSiteID.BranchId.Value.ToString();
                    gpsInfo.RouteId = busRouteId;
                    gpsInfo.TripId = riptripidtostring.ToUpper();
                    gpsInfo.StationId = busStation.BusStationId.ToString().ToUpper();
                    // Picks the branch row whose active fare calculation date range contains the
                    // trip date, treating a null end date as open-ended.
                    gpsInfo.CompanyId = dbFfbranches_list.Where(w => w.Id == busSiteID.BranchId && (busTrip.Date >= w.ActiveCcFareCalFromDate ? (busTrip.Date <= w.ActiveCcFareCalToDate || w.ActiveCcFareCalToDate == null) : busTrip.Date <= w.ActiveCcFareCalToDate)).FirstOrDefault().CompanyId.ToString();
                    gpsInfo.ScheduledStartTime = busStation.ScheduledStartTime.ToString("yyyy-MM-ddTHH:mm:ss.000Z");
                    gpsInfo.ActualArrivalDateTime = actualArrivalTime.ToString("yyyy-MM-ddTHH:mm:ss.000Z");
                    // Difference in time of day in minutes, rounded by Convert.ToInt64. Example:
                    // arrival 08:12:40 against 08:10:00 gives 2.67, stored as 3.
                    gpsInfo.ArrivalTimeDiscrepancy = Convert.ToInt64((actualArrivalTime.TimeOfDay - busStation.ScheduledStartTime.TimeOfDay).TotalMinutes);
                    if (fc012.Count > 0)
                    {
                        gpsInfo.FC01_1 = fc012.Sum(s => s.FC01_1);
                        gpsInfo.FC02_1 = fc012.Sum(s => s.FC02_1);
                        // Occupancy is entries minus exits plus the previous stop's value.
                        // Example: sums of 10 and 4 give 6 at the first stop and 12 at the second.
                        gpsInfo.SO01_1 = gpsInfo.FC01_1 - gpsInfo.FC02_1 + previousBusTripFinalSO;
                    }
                    else
                    {
                        gpsInfo.FC01_1 = 0;
                        gpsInfo.FC02_1 = 0;
                        gpsInfo.SO01_1 = previousBusTripFinalSO;
                    }
                    // Carries this stop's occupancy into the next stop of the same trip.
                    previousBusTripFinalSO = gpsInfo.SO01_1;
                    gpsInfo.TicketSold = dbBusTicketSalesData.Count;
                    // Tickets sold at the stop minus counted entries; the signed value and its
                    // absolute value are both kept.
                    gpsInfo.TicketDiscrepancyCount = dbBusTicketSalesData.Count - gpsInfo.FC01_1;
                    gpsInfo.TicketDiscrepancyCountAbs = Math.Abs(dbBusTicketSalesData.Count - gpsInfo.FC01_1);

                    busCountingResults.Add(JsonConvert.SerializeObject(gpsInfo));
                }
            }

            // All records from every trip are sent in one call, only after both Druid queries have
            // succeeded.
            Utility.KafkaProduce("aggregated-bus-counting-data", busCountingResults);

            return true;
        }
    }
}
