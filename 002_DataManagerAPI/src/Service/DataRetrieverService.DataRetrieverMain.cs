/*
 * Builds a per-stop bus counting CSV for each company flagged for post processing, for one day,
 * and uploads each file to MinIO. DataRetrieverMain goes from those companies to their bus routes
 * and trips, and then to the day's bus-trip links in the database. It then pulls the day's GPS
 * points and per-area counting rows from Druid. For each link and stop, it picks an arrival window
 * from the GPS points nearest the station, takes the branch's counting rows inside that window and
 * turns them into BusData rows. The rows are split by company, written to CSV, uploaded with
 * retries and logged. The returned ResponseVM carries either the uploaded URLs or the failure
 * messages.
 */
using System;
using System.Collections.Generic;
using Microsoft.Extensions.Configuration;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json;
using DataManagerAPI.Databases.RetailCamControlPanel;
using System.Linq;
using DataManagerAPI.EnumItem;
using DataManagerAPI.Helpers;
using DataManagerAPI.ViewModels;
using Minio.Exceptions;

namespace DataManagerAPI.Service
{
    public partial class DataRetrieverService
    {
        /// <summary>
        /// Returns a ResponseVM that never throws to the caller. Druid query failures are returned
        /// as they are, and other exceptions become the ErrorMessage at the end. A null date means
        /// yesterday in UTC.
        /// </summary>
        public async Task<ResponseVM> DataRetrieverMain(DateTime? dateToGenerate)
        {
            ResponseVM responseVM = new ResponseVM();
            try
            {
                // Collects every stop row of every trip as object. It is turned into a typed
                // List<BusData> by a JSON round trip before export.
                List<object> AreaLevelBusDataCombined = new List<object>();
                // Gates the export phase. It is set only when rows were built or when no company
                // needs post processing.
                bool DataRetrieved = false;
                string filepath = "";
                // A passed value is not truncated, so the Date.Date == comparisons below only
                // match when it has no time part. From here on dateToGenerate always has a value.
                dateToGenerate = dateToGenerate.HasValue == true ? dateToGenerate : DateTime.UtcNow.AddDays(-1).Date; //possible nullable false - there can be no date given from lookup



                // Only the BusData type builds anything. Any other type leaves DataRetrieved false
                // and ends with "Data Retrieving Failed."
                if (DruidDataType == (int)DruidDataTypeEnum.BusData)
                {
                    List<BusGPSData> BusGPSDatas = new List<BusGPSData>();
                    List<BusCountingData> BusCountingDatas = new List<BusCountingData>();

                    #region For Druid - start
                    // The companies flagged NeedPostProcess drive both the row building here and,
                    // re-queried, the per-company export below.
                    List<CompanyBusPostProcesses> ProcessList = this.queryDataService.GetCompanyBusPostProcesses(w => w.NeedPostProcess == true);
                    // With no flagged company, the else branch sets DataRetrieved without rows,
                    // which later yields "No data return from druid."
                    if (!ProcessList.IsNullOrEmpty() && ProcessList.Count() > 0)
                    {


                        //trip list based on company list to postprocess

                        //#1 Get all compay bus route 
                        List<long> CompanyIdList = ProcessList.Select(s => s.CompanyId).ToList();
                        // The narrowing runs company ids to their routes, then to those routes'
                        // trips, then to only the links of those trips on the chosen date.
                        List<BusRoutes> BusRoutesLists = this.queryDataService.GetBusRoutes(w => CompanyIdList.Contains(w.CompanyId));
                        List<Guid> TheseCompaniesBusRouteIdList = BusRoutesLists.Select(s => s.Id).ToList();

                        //#2  Get bus trip based on above bus routes;
                        List<BusTrips> BusTripsLists = this.queryDataService.GetBusTrips(w => TheseCompaniesBusRouteIdList.Contains(w.BusRouteId));
                        // These are the ids of every trip on the companies' routes, whatever the
                        // date.
                        List<Guid> TheseCompaniesBusTripIdList = BusTripsLists.Select(s => s.Id).ToList();

                        //#3  Get bus and bustrip and date(localdatetime) link based on busTripIDList
                        List<BusBusTripLink> BusBusTripLinksLists = queryDataService.GetBusBusTripLinks(w => w.Date.Date == dateToGenerate && w.Serial != null && TheseCompaniesBusTripIdList.Contains(w.BusTripId));
                        // A trip id or serial appears once per link, so these lists can hold
                        // repeats; they are only used with Contains.
                        List<Guid> busTripIDList = BusBusTripLinksLists.Select(s => s.BusTripId).ToList();
                        // Serials come only from links with a non-null Serial, per the filter
                        // above.
                        List<string> busSerialList = BusBusTripLinksLists.Select(s => s.Serial).ToList();

                        //#4  Get bus trip stationlinks based on above busTripIDList and Businessday
                        List<BusTripStationLinks> BusTripStationLinksLists = queryDataService.GetBusTripStationLinks(w => busTripIDList.Contains(w.BusTripId) && w.ScheduledStartTime > new DateTime(2000, 1, 1, 0, 0, 0));

                        //#5  build sitearea structure from serial 
                        List<BusSiteIdView> BusSiteIdViewLists = queryDataService.GetBusSiteIdViews(w => busSerialList.Contains(w.Serial));
                        // Site views without a branch are dropped here. Their links are skipped
                        // later by the null BranchId check.
                        List<long> branchIDList = BusSiteIdViewLists.Where(w => w.BranchId != null).Select(s => (long)s.BranchId).ToList();
                        List<Ffbranches> branchLists = queryDataService.GetFfbranchesWhere(w => branchIDList.Contains(w.Id));

                        //#6  Get bus and bustrip link based on busTripIDList
                        List<BusTrips> BusToursLists = queryDataService.GetBusTrips(w => busTripIDList.Contains(w.Id));

                        //#7 Get Bus Tick Sales Datas
                        List<BusTicketSalesDatas> BusTicketSalesDatasLists = queryDataService.GetBusTicketSalesDatas(w => w.TicketSoldDateTime.Date == dateToGenerate && busTripIDList.Contains(w.BusTripId));

                        //#8 BusGPSData
                        string queryString = "{\r\n                            \n    " +
                                "\"query\" : \"SELECT CameraSerial, NearestStationId, TIME_PARSE(LocalDateTime) as LocalDateTime, NearestStationDist FROM " + "\\\"pinot-busgpsprocesseddatanew\\\"" + " WHERE NearestStationId IS NOT NULL AND DATE_TRUNC('day',TIME_PARSE(LocalDateTime)) = TIME_PARSE('" + dateToGenerate.Value.ToString("yyyy-MM-dd") + "')\"\n" +
                                "}";

                        // If the query returns an empty body, BusGPSDatas stays empty and every stop
                        // falls back to the ±30 second window around its schedule. A failed query
                        // ends the run with its failed response.
                        ResponseVM rVM = await Utility.QueryDruidAsyc(queryString);
                        // An empty Message with success leaves the list empty rather than failing.
                        if (rVM.IsSuccessful && !string.IsNullOrEmpty(rVM.Message))
                        {
                            // GPS rows carry CameraSerial, NearestStationId, LocalDateTime and
                            // NearestStationDist, which the per-stop matching below reads.
                            BusGPSDatas = JsonConvert.DeserializeObject<List<BusGPSData>>(rVM.Message);
                        }
                        else if (!rVM.IsSuccessful) return rVM;

                        
                        //counting data, have siteID first //#2  Get bus counting data
                        queryString = "{\r\n                            \n    " +
                                "\"query\" : \"SELECT AreaId, BranchId, CompanyId, FC01_1, FC02_1, SO01_1, __time as LocalDateTime FROM " + "\\\"site-area-1m-data\\\"" + " WHERE BranchId IN ('" + string.Join("','", branchIDList) + "') AND IsOperating=TRUE AND OperateDate='" + dateToGenerate.Value.ToString("yyyy-MM-dd") + "'\"\n" +
                                "}";

                        // As with the GPS query: with an empty body BusCountingDatas stays empty, so
                        // every stop gets a single AreaId "-1" row, and a failed query ends the run.
                        rVM = await Utility.QueryDruidAsyc(queryString);
                        // The counting query only asks for the branches found in step 5 and for
                        // rows that are operating on the date.
                        if (rVM.IsSuccessful && !string.IsNullOrEmpty(rVM.Message))
                        {
                            BusCountingDatas = JsonConvert.DeserializeObject<List<BusCountingData>>(rVM.Message);
                        }
                        else if (!rVM.IsSuccessful) return rVM;

                        // One pass per bus-trip link of the day. Each pass emits at least one row
                        // for every stop of that trip.
                        foreach (BusBusTripLink busTrip in BusBusTripLinksLists)
                        {
                            //variables
                            string busTripIDInString = busTrip.BusTripId.ToString();
                            // Stays a lazy query, so Any, Min, Max and the foreach each re-filter
                            // the full station link list.
                            IEnumerable<BusTripStationLinks> stationListData = BusTripStationLinksLists.Where(w => w.BusTripId == busTrip.BusTripId);
                            BusSiteIdView busSiteID = BusSiteIdViewLists.Where(w => w.Serial == busTrip.Serial).FirstOrDefault();
                            // A serial with no site view row, or a row with no branch, has no bus or
                            // branch to report under. A trip with no stop links has no stop to report.
                            if (busSiteID == null || busSiteID.BranchId == null || !stationListData.Any()) continue;
                            // Looks up the trip fetched in step 6 by this link's trip id. It is
                            // upper-cased like the other ids so the CSV ids share one case.
                            string busRouteID = BusToursLists.Where(w => w.Id == busTrip.BusTripId).FirstOrDefault().BusRouteId.ToString().ToUpper();
                            string serialToGetData = busSiteID.Serial;

                            // Running SO01_1 value for counting rows whose AreaId matches none of
                            // the branch's areas. It is reset for each trip.
                            long NoAreaCumulativeOccupancyForThisBusTrip = 0;

                            #region AreaLevel
                            // One counter per area of the bus's branch, each starting at 0. A new
                            // trip always starts the area deltas from the raw cumulative value.
                            List<TripAreaCumulativeCount> ThisTripAreaCumulativeCount = new List<TripAreaCumulativeCount>();
                            List<Ffareas> AreaLists = this.queryDataService.GetFfareasWhere(w => w.BranchId == busSiteID.BranchId);
                            if (!AreaLists.IsNullOrEmpty() && AreaLists.Count() > 0)
                            {
                                AreaLists.ForEach(area =>
                                {
                                    ThisTripAreaCumulativeCount.Add(new TripAreaCumulativeCount()
                                    {
                                        AreaId = area.Id,
                                        CumulativeCount = 0
                                    });
                                });
                            }
                            #endregion
                            // The trip span uses only the time of day of the earliest and latest
                            // stop, placed on the link's date. Example: stops at 08:00 and 09:10
                            // give 08:00 to 09:10, so GPS points from 07:30 to 09:40 are
                            // considered.
                            DateTime thisTripStartTime = busTrip.Date.Date.Add(stationListData.Min(m => m.ScheduledStartTime).TimeOfDay);
                            DateTime thisTripEndTime = busTrip.Date.Date.Add(stationListData.Max(m => m.ScheduledStartTime).TimeOfDay);

                            foreach (BusTripStationLinks busStation in stationListData)
                            {
                                // Rewrites the stored schedule onto this link's date, keeping its
                                // time of day. Only TimeOfDay is read from it elsewhere, so
                                // rebasing it again for another link of the same trip still gives
                                // the right time.
                                busStation.ScheduledStartTime = busTrip.Date.Date.Add(busStation.ScheduledStartTime.TimeOfDay);

                                // This time is reported as ActualArrivalDateTime. Without usable
                                // GPS it stays 30 seconds before the schedule.
                                DateTime GPSArrivalTimeWithNearestDist = busStation.ScheduledStartTime.AddSeconds(-30);
                                DateTime actualArrivingTime;
                                DateTime actualLeavingTime;


                                // The default counting window is 30 seconds either side of the
                                // schedule. Example: 09:20:00 gives 09:19:30 to 09:20:30.
                                actualArrivingTime = busStation.ScheduledStartTime.AddSeconds(-30);
                                actualLeavingTime = busStation.ScheduledStartTime.AddSeconds(30);

                                //GPS data process

                                List<BusGPSData> gpsTime = BusGPSDatas.Where(w => w.CameraSerial == serialToGetData && w.NearestStationId == busStation.BusStationId.ToString().ToUpper() && w.LocalDateTime >= thisTripStartTime.AddMinutes(-30) && w.LocalDateTime <= thisTripEndTime.AddMinutes(30)).ToList();

                                // GPS points are matched by this bus's serial and this trip's
                                // scheduled span with 30 minutes either side (as GetFactData
                                // counts), so other buses and trips passing the station that day
                                // are left out.
                                if (!gpsTime.IsNullOrEmpty() && gpsTime.Count() > 0){
                                    //not empty, calculate

                                    //distant:
                                    var DistanceList = gpsTime.Select(s => s.NearestStationDist).Distinct().ToList();

                                    //closest station distance timestamp
                                    double minDistance = gpsTime.Min(m => m.NearestStationDist);

                                    //top 3 distant
                                    var MinDistList = DistanceList.OrderBy(o => o).Take(3).ToList();

                                    //get data
                                    var BusGPSDataSortByDistSortByTime = gpsTime.Where(w => MinDistList.Contains(w.NearestStationDist)).ToList();



                                    // The points kept have the three smallest distinct distances.
                                    // Example: points (12 m, 09:23:40), (5 m, 09:24:10), (8 m,
                                    // 09:24:50) and (20 m, 09:26:00) keep the first three.
                                    if (BusGPSDataSortByDistSortByTime.Count() > 0)
                                    {
                                        // The reported arrival is the closest point, and the
                                        // earliest one among equal distances. In the example this
                                        // is 09:24:10.
                                        GPSArrivalTimeWithNearestDist = BusGPSDataSortByDistSortByTime.OrderBy(o => o.NearestStationDist).ThenBy(o => o.LocalDateTime).Select(s => s.LocalDateTime).First();

                                        //time if take closest distance closest timestamp
                                        DateTime minTime = BusGPSDataSortByDistSortByTime.Min(m => m.LocalDateTime);

                                        //09:24:00
                                        actualArrivingTime = minTime.AddSeconds(-minTime.Second);

                                        //time if take closest distance bigest timestamp
                                        actualLeavingTime = BusGPSDataSortByDistSortByTime.Max(m => m.LocalDateTime);

                                        //09:24:00
                                        if (actualArrivingTime == actualLeavingTime)
                                        {
                                            // Only when every kept point has one time whose
                                            // seconds are 0, for example 09:24:00, would the
                                            // window be empty. Here it is widened to 09:24:00 to
                                            // 09:25:00.
                                            actualLeavingTime = actualArrivingTime.AddMinutes(1);
                                        }

                                    }
                                }

                                // Holds this stop's rows until they are appended to the combined
                                // list after the if/else.
                                List<BusData> AreaLevelBusData = new List<BusData>();

                                // Counting rows are matched by branch as text, with both window
                                // ends included. In the GPS example the window runs from 09:23:00
                                // (09:23:40 minus its 40 seconds) to 09:24:50.
                                List<BusCountingData> eachBusCountingDataLists = BusCountingDatas.Where(w => w.BranchId == busSiteID.BranchId.ToString() && w.LocalDateTime >= actualArrivingTime && w.LocalDateTime <= actualLeavingTime).ToList();
                                //check existing data first inside interval

                                if (eachBusCountingDataLists.Count > 0)
                                {
                                    //exist data

                                    eachBusCountingDataLists.ForEach(busData =>
                                    {
                                        // One BusData per counting row, so a stop with rows for
                                        // several areas or minutes yields several CSV lines.
                                        var MockData = new BusData();

                                        MockData.BusId = busSiteID.BusId.ToString().ToUpper();
                                        MockData.BranchId = busSiteID.BranchId.Value.ToString();
                                        MockData.AreaId = busData.AreaId.ToString();
                                        MockData.RouteId = busRouteID;
                                        MockData.TripId = busTripIDInString.ToUpper();
                                        MockData.StationId = busStation.BusStationId.ToString().ToUpper();
                                        // If no branch matches, FirstOrDefault returns null and
                                        // the dereference throws. The outer catch turns that into
                                        // the returned ErrorMessage.
                                        MockData.CompanyId = branchLists.Where(w => w.Id == busSiteID.BranchId).FirstOrDefault().CompanyId.ToString();
                                        // The T, .000 and Z are written as literal text whatever
                                        // the DateTime's kind, so the value is the link date plus
                                        // the schedule time of day.
                                        MockData.ScheduledStartTime = busStation.ScheduledStartTime.ToString("yyyy-MM-ddTHH:mm:ss.000Z");
                                        MockData.ActualArrivalDateTime = GPSArrivalTimeWithNearestDist.ToString("yyyy-MM-ddTHH:mm:ss.000Z");
                                        // Only times of day are compared, and Convert.ToInt64
                                        // rounds half to even. Example: arrival window start
                                        // 09:23:00 against schedule 09:20:00 gives 3. Without GPS,
                                        // -30 seconds is -0.5 minutes, which gives 0.
                                        MockData.ArrivalTimeDiscrepancy = Convert.ToInt64((actualArrivingTime.TimeOfDay - busStation.ScheduledStartTime.TimeOfDay).TotalMinutes);
                                        // FC01_1 and FC02_1 are copied as they are, unlike SO01_1
                                        // below, which is turned into a change.
                                        MockData.FC01_1 = busData.FC01_1;
                                        MockData.FC02_1 = busData.FC02_1;
                                        // SO01_1 is written as the change from the previous row's
                                        // cumulative value of the same area. The running value
                                        // carries across stations within one trip and resets per
                                        // trip. Example: cumulative 10 then 14 is written as 10
                                        // then 4. A row of no listed area uses the no-area value.
                                        var areaCumulativeCount = ThisTripAreaCumulativeCount.FirstOrDefault(w => w.AreaId.ToString() == busData.AreaId);
                                        if (areaCumulativeCount != null)
                                        {
                                            // The area is found by comparing its Id as text with
                                            // the AreaId string from Druid.
                                            MockData.SO01_1 = busData.SO01_1 - areaCumulativeCount.CumulativeCount;
                                            areaCumulativeCount.CumulativeCount = busData.SO01_1;
                                        }
                                        else
                                        {
                                            MockData.SO01_1 = busData.SO01_1 - NoAreaCumulativeOccupancyForThisBusTrip;
                                            NoAreaCumulativeOccupancyForThisBusTrip = busData.SO01_1;
                                        }
                                        AreaLevelBusData.Add(MockData);
                                    });


                                }
                                else
                                {
                                    //no data, even having areaid or not
                                    var MockData2 = new BusData();

                                    // The fields match those of a counted row, so the CSV columns
                                    // stay the same for stops without counting data.
                                    MockData2.BusId = busSiteID.BusId.ToString().ToUpper();
                                    MockData2.BranchId = busSiteID.BranchId.Value.ToString();
                                    // "-1" marks a stop that had no counting row in its window.
                                    MockData2.AreaId = "-1";
                                    MockData2.RouteId = busRouteID;
                                    MockData2.TripId = busTripIDInString.ToUpper();
                                    MockData2.StationId = busStation.BusStationId.ToString().ToUpper();
                                    MockData2.CompanyId = branchLists.Where(w => w.Id == busSiteID.BranchId).FirstOrDefault().CompanyId.ToString();
                                    MockData2.ScheduledStartTime = busStation.ScheduledStartTime.ToString("yyyy-MM-ddTHH:mm:ss.000Z");
                                    MockData2.ActualArrivalDateTime = GPSArrivalTimeWithNearestDist.ToString("yyyy-MM-ddTHH:mm:ss.000Z");
                                    MockData2.ArrivalTimeDiscrepancy = Convert.ToInt64((actualArrivingTime.TimeOfDay - busStation.ScheduledStartTime.TimeOfDay).TotalMinutes);
                                    MockData2.FC01_1 = 0;
                                    MockData2.FC02_1 = 0;
                                    // With no counting rows in the window, the change is 0, so the
                                    // running value stays unchanged.
                                    MockData2.SO01_1 = 0;
                                    NoAreaCumulativeOccupancyForThisBusTrip += MockData2.SO01_1;
                                    AreaLevelBusData.Add(MockData2);

                                }

                                // Rows are appended stop by stop, so the combined list is in link
                                // order, then station order.
                                AreaLevelBusDataCombined.AddRange(AreaLevelBusData);
                            }
                        }//busbustriplink end

                        // When companies exist but no row was built, DataRetrieved stays false and
                        // the run ends with "Data Retrieving Failed."
                        if (AreaLevelBusDataCombined.Count > 0)
                        {
                            DataRetrieved = true;
                        }
                    }
                    else
                    {
                        //process count is 0 || null
                        DataRetrieved = true;


                    }
                    #endregion
                }


                if (DataRetrieved)
                {
                    //Upload to minio
                    int ExportDataType = DruidDataType;

                    if (ExportDataType == (int)DruidDataTypeEnum.BusData)
                    {
                        // Empty here only when no company needed post processing, since any
                        // processed stop adds at least one row.
                        if (AreaLevelBusDataCombined.Count() > 0)
                        {
                            //Convert to List Dynamically
                            var ModelList = JsonConvert.SerializeObject(AreaLevelBusDataCombined);
                            // Turns the List<object> into List<BusData> by serializing and
                            // deserializing it, so the typed fields can be filtered.
                            var BusDatas = JsonConvert.DeserializeObject<List<BusData>>(ModelList);

                            // Companies are read again, and each flagged company gets its own
                            // file, even one with no rows.
                            var CompanyBusPP = queryDataService.GetCompanyBusPostProcesses(w => w.NeedPostProcess == true);

                            // These two lists decide the final response: any failed message makes
                            // the whole run report failure.
                            List<string> PostProcessSuccessUrls = new List<string>();
                            List<string> PostProcessFailedMessages = new List<string>();

                            if (!CompanyBusPP.IsNullOrEmpty() && CompanyBusPP.Count() > 0)
                            {
                                foreach (var ThisCompanyToProcess in CompanyBusPP)
                                {
                                    // Rows are matched by CompanyId as text. A company without
                                    // rows still gets a header-only file.
                                    var CompanyBusDataToBeSave = BusDatas.Where(w => w.CompanyId == ThisCompanyToProcess.CompanyId.ToString()).ToList();

                                    filepath = "";
                                    var filename = "";

                                    // Each company gets its own folder under the generated file
                                    // path, created if missing.
                                    string folder = Utility.GeneratedFilePath() + "ExportCSV2\\" + ThisCompanyToProcess.CompanyId.ToString() + "\\";
                                    Utility.CreateMultipleDirectoryIfNotExists(folder);

                                    // dateToGenerate always has a value here, so the name is
                                    // always the company id, a dash, the date as yyyyMMdd and
                                    // "_4.csv". For example, company 12 gives 12-yyyyMMdd_4.csv.
                                    filename = dateToGenerate.HasValue ? ThisCompanyToProcess.CompanyId.ToString() + "-" + dateToGenerate.Value.ToString("yyyyMMdd") + "_4.csv" : ThisCompanyToProcess.CompanyId.ToString() + "-BusCounting-" + DateTime.UtcNow.ToString("yyyyMMdd_HHmmss") + ".csv";
                                    filepath = folder + filename;
                                    // Closing the writer before File.Exists and ReadAllBytes makes
                                    // sure the whole CSV is on disk. An existing file of the same
                                    // name is overwritten.
                                    using (var sw = new StreamWriter(filepath))
                                    {
                                        // The header's column order must match the value order
                                        // written for each row below.
                                        sw.Write("CompanyId,BusId,BranchId,RouteId,TripId,StationId,AreaId,ScheduledStartTime,ActualArrivalDateTime,ArrivalTimeDiscrepancy,FC01_1,FC02_1,SO01_1" + "\n");

                                        for (int i = 0; i < CompanyBusDataToBeSave.Count; i++)
                                        {
                                            var data = CompanyBusDataToBeSave[i];

                                            // Values are joined with commas, with no quoting or
                                            // escaping, one row per line ending in "\n".
                                            sw.Write(data.CompanyId + "," + data.BusId + "," + data.BranchId + "," + data.RouteId + "," + data.TripId + "," + data.StationId + "," + data.AreaId + "," + data.ScheduledStartTime + "," + data.ActualArrivalDateTime + "," + data.ArrivalTimeDiscrepancy + "," + data.FC01_1 + "," +data.FC02_1 + "," + data.SO01_1 + "\n");
                                        }

                                    }

                                    if (File.Exists(filepath))
                                    {
                                        try
                                        {
                                            var fileContent = File.ReadAllBytes(filepath);
                                            // The bucket name is the description attribute of the
                                            // bus_counting enum value.
                                            var bucket = LoggingManagers.Helper.VariableExtension.GetEnumDescription(DataManagerAPI.EnumItem.MinIOBucketName.bus_counting);
                                            // The object name is company id, a slash, then the
                                            // file name, so the same company and date always give
                                            // the same object name.
                                            var objectName = ThisCompanyToProcess.CompanyId.ToString() + "/" + filename;

                                            //upload file to given bucket
                                            
                                            int RetryUpload = 0;
                                            ResponseVM MinioUploadResponse = new ResponseVM();

                                            // The upload is tried up to five times and stops at
                                            // the first success. The last response decides the log
                                            // status.
                                            do
                                            {
                                                MinioUploadResponse = await this.minIOService.UploadFile(fileContent, bucket, objectName);
                                                RetryUpload += 1;
                                            }
                                            while (!MinioUploadResponse.IsSuccessful && RetryUpload < 5);
                                            
                                            
                                            //Process Uploaded File

                                            var CompanyLogs = new CompanyBusPostProcessLogs();

                                            //ServerGuid
                                            var ServerIdentification = this.queryDataService.GetServerIdentifications();
                                            // Each log row records which server produced it, read
                                            // from the server identification record.
                                            CompanyLogs.ServerGuid = ServerIdentification.Guid;

                                            //Company Id
                                            CompanyLogs.CompanyId = ThisCompanyToProcess.CompanyId;

                                            //Trigger date time
                                            CompanyLogs.TriggerDateTime = DateTime.UtcNow;


                                            // ProcessedDate is the day the data covers, while
                                            // TriggerDateTime is when this run wrote the log.
                                            CompanyLogs.ProcessedDate = dateToGenerate.Value;

                                            if (MinioUploadResponse.IsSuccessful)
                                            {
                                                // On success the upload response's Data holds the
                                                // file URL that is logged and returned.
                                                var FileUrl = MinioUploadResponse.Data.ToString();
                                                CompanyLogs.Status = 1; //successful
                                                CompanyLogs.FileUrl = FileUrl; //on upload successful
                                                PostProcessSuccessUrls.Add(FileUrl); //out method
                                            }
                                            else
                                            {
                                                //failed
                                                CompanyLogs.Status = 0; //fail
                                                CompanyLogs.FileUrl = ""; //no file to upload
                                                // On failure the last attempt's error message is
                                                // logged and collected for the response.
                                                CompanyLogs.Message = MinioUploadResponse.ErrorMessage; //insert error message
                                                PostProcessFailedMessages.Add(MinioUploadResponse.ErrorMessage); //out method
                                            }

                                            //Save Company Log
                                            List<CompanyBusPostProcessLogs> SaveLogsList = new List<CompanyBusPostProcessLogs>();
                                            SaveLogsList.Add(CompanyLogs);
                                            // Each company's log is saved right after its upload,
                                            // so earlier companies stay logged if a later one
                                            // throws.
                                            this.queryDataService.CompanyBusPostProcessLogUpdateRange(SaveLogsList);
                                        }
                                        catch (MinioException e)
                                        {
                                            // A MinIO exception marks responseVM as failed. The
                                            // loop then goes on with the next company.
                                            Console.WriteLine("Error occurred: " + e);
                                            responseVM.IsSuccessful = false;
                                            responseVM.ErrorMessage = e.ToString();
                                        }
                                    }
                                }

                                // Any upload that failed after its retries makes the whole run
                                // report failure with every collected message.
                                if (!PostProcessFailedMessages.IsNullOrEmpty() && PostProcessFailedMessages.Count() > 0)
                                {
                                    responseVM.IsSuccessful = false;
                                    responseVM.ErrorMessage = "Some post processes failed";
                                    responseVM.Data = PostProcessFailedMessages;
                                }
                                else
                                {
                                    // With no failed upload, Data carries the URL of each uploaded
                                    // file in company order.
                                    responseVM.IsSuccessful = true;
                                    responseVM.Data = PostProcessSuccessUrls;
                                }

                            }
                            else
                            {
                                responseVM.IsSuccessful = false;
                                responseVM.ErrorMessage = "No company need post process bus counting data.";
                            }
                        }
                        else
                        {
                            // Also reached when no company needs post processing, since that path
                            // sets DataRetrieved without adding rows.
                            responseVM.IsSuccessful = false;
                            responseVM.ErrorMessage = "No data return from druid.";
                        }
                    }
                }
                else
                {
                    // Reached when the data type is not BusData, or when flagged companies
                    // produced no stop rows.
                    responseVM.IsSuccessful = false;
                    responseVM.ErrorMessage = "Data Retrieving Failed.";
                }
            }
            catch (System.Exception ex)
            {
                // Only ErrorMessage is set here, so IsSuccessful keeps whatever value responseVM
                // held when the exception was thrown.
                responseVM.ErrorMessage = Utility.ConvertModelToString(ex, false);
            }
            return responseVM;


        }//end of DataRetrieverMain
    }
}
