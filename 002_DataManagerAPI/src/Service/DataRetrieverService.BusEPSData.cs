/*
 * Copies rows from the RetailCamControlPanel context into the TimeseriesDB context in fixed-size
 * pages, logging each step to an append-only text file in the working directory.
 * GenerateBusEPSDataForDruid does this work, while ProcessBusData only runs the migration-list
 * calls and returns an empty response. The remaining members are helpers: four compute yesterday
 * and this-week bounds in local time, and two build the title and note text for an audit task from
 * a recall value and a threshold. No state is passed between these methods apart from the instance
 * field dateToGenerate and the two database contexts.
 */
using AutoMapper;
using DataManagerAPI.Databases.RetailCamControlPanel;
using DataManagerAPI.Databases.RetailCamControlPanel.PMSqlContextMigrations;
using DataManagerAPI.Databases.TimeseriesDB;
using DataManagerAPI.Databases.TimeseriesDB.PMInfluxDBContextMigrations;
using DataManagerAPI.Helpers;
using DataManagerAPI.ViewModels;
using DomainObject.Repository;
using FensaTix.TORTELIOEnum;
using Minio;
using Minio.DataModel;
using Minio.Exceptions;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Threading.Tasks;

namespace DataManagerAPI.Service
{
    public partial class DataRetrieverService
    {
        /// <summary>
        /// Returns a fresh ResponseVM that nothing in this method fills in, so callers get the same
        /// empty response whether the push succeeded, partly failed or never ran; outcomes are
        /// visible only in the log file.
        /// </summary>
        public async Task<ResponseVM> GenerateBusEPSDataForDruid(int DruidDataType, DateTime? dateToGenerate = null)
        {
            // DruidDataType picks which context's GetMigrationList call runs first: 1 for the
            // relational context, 2 for the time-series one, and any other value runs neither
            // before the copy proceeds.
            if (DruidDataType == 1)
            {
                typeof(RetailCamControlPanelContext).GetMigrationList<RetailCamControlPanelContext>(PMSqlConfig.MigrationSettings());
            }
            if (DruidDataType == 2)
            {
                typeof(TimeseriesDBContext).GetMigrationList<TimeseriesDBContext>(PMInfluxDBConfig.MigrationSettings());
            }
            // Stores the optional date on the instance field so other members of this partial
            // class can see it; this method does not read it afterwards.
            this.dateToGenerate = dateToGenerate;
            var dataToReturn = new ResponseVM();
            List<object> BusDataToReturnInObjectList = new List<object>();
            var UpdateByCurrentDate = true;
            var ProcessingTodaystodayDate = "";
            var busDataToReturn = new List<BusData>();
            var BusGPSToReturn = new List<BusGPSData>();
            var BusCountingToReturn = new List<BusCountingData>();
            var companyBusPostProcessList = new List<CompanyBusPostProcesses>();
            var ExceptionOccurDuringDataGenrationPleaseCheck = "";
            // The log file is opened in append mode under the process's current directory, so runs
            // accumulate in one file and the writer is disposed when the using block ends, even
            // after a caught exception.
            var settingPath = System.IO.Directory.GetCurrentDirectory() + "/BusDataGenrationLog.txt";
            using (var streamWriter = new StreamWriter(settingPath, true))
            {
                try
                {
                    // Only localOffset.Hours is applied to UtcNow in the log timestamps, so the
                    // minutes of a fractional offset are dropped, for example +05:30 adds 5 hours.
                    TimeSpan localOffset = TimeZoneInfo.Local.GetUtcOffset(DateTime.Now);
                    streamWriter.WriteLine("=========================================");
                    streamWriter.WriteLine("DataLogOn:" + DateTime.UtcNow.AddHours(localOffset.Hours));
                    streamWriter.WriteLine("StartDataProcessing");
                    // For each distinct company ID, keeps the single CompanyBusPostProcesses row
                    // with the latest CreatedDate, so a company with three rows contributes one
                    // entry.
                    var companyIDList = retailCamControlPanelContext.CompanyBusPostProcesses.GroupBy(x => x.CompanyId).Select(x => x.Key).ToList();
                    foreach (var CId in companyIDList)
                    {
                        companyBusPostProcessList.Add(retailCamControlPanelContext.CompanyBusPostProcesses.Where(x => x.CompanyId == CId)
                            .OrderBy(x => x.CreatedDate).LastOrDefault());
                    }
                    var ok = retailCamControlPanelContext.CompanyBusPostProcesses.ToList();
                    // Falls back to the full table when the per-company list is empty.
                    if (companyBusPostProcessList == null || companyBusPostProcessList.Count() == 0)
                    {
                        companyBusPostProcessList = retailCamControlPanelContext.CompanyBusPostProcesses.ToList();
                    }
                    var localNowDateTime = DateTime.Now.Add(localOffset) == null ? DateTime.UtcNow.Add(localOffset) : DateTime.Now.Add(localOffset);
                    // The query window covers the seven days ending now; the end date is also kept
                    // as a yyyyMMdd string, for example 20240315.
                    var QueryStartTime = localNowDateTime.AddDays(-7);
                    var QueryEndTime = localNowDateTime;
                    ProcessingTodaystodayDate = QueryEndTime.ToString("yyyyMMdd");
                    // The years from 2019 up to the window's end.
                    var yearListTillToday = QueryEndTime.Year - 2019 + 1;
                    // Iterates yearListTillToday - 1 times, which covers 2019 up to the year
                    // before the window's end, so in 2019 itself the body never runs and nothing
                    // is pushed. The break at the end of the try stops after the first pass unless
                    // that pass throws.
                    for (int j = 0; j < yearListTillToday - 1; j++)
                    {
                        try
                        {
                            var routeYearArray = System.IO.Directory.GetCurrentDirectory() + "/WebClient/bus/epmmanifest/" + (2019 + j).ToString() + "/RouteId";
                            // Collects the IDs of active, non-deleted routes; with none, the inner
                            // loop is skipped and no rows are pushed.
                            var getRouteArray = retailCamControlPanelContext.BusRoutes.Where(w => w.IsActive && w.IsDeleted == 0).Select(s => s.Id).ToArray();
                            for (int i = 0; i <= getRouteArray.Length - 1; i++)
                            {
                                Guid routeId = Guid.Empty;
                                var a = getRouteArray[i];
                                routeId = a;
                                var proceedIfRouteExists = retailCamControlPanelContext.BusRoutes.Where(w => w.IsActive && w.Id == routeId && w.IsDeleted == 0).ToList();
                                if (proceedIfRouteExists != null)
                                {
                                    var routeIdArray = System.IO.Directory.GetCurrentDirectory() + "/WebClient/bus/epmmanifest/" + (2019 + j).ToString() + "/RouteId/" + a + "/DateId";
                                    // Trip dates for this route; if the route has no active,
                                    // non-deleted trips, the date loop is skipped and nothing is
                                    // pushed for this pass.
                                    var dateArray = retailCamControlPanelContext.BusTrips.Where(w => w.IsActive && w.IsDeleted == 0 && w.BusRouteId == a).Select(s => s.Date).ToArray();
                                    for (int k = 0; k <= dateArray.Length - 1; k++)
                                    {
                                        var b = dateArray[k];
                                        try
                                        {
                                            // Pages BusTripStations 999 rows at a time ordered by
                                            // Id, at most 501 pages (v = 0..500), stopping at the
                                            // first empty page. The stable ordering keeps
                                            // Skip/Take from repeating or missing rows between
                                            // pages.
                                            for (int v = 0; v <= 500; v++)
                                            {
                                                try
                                                {
                                                    var check = retailCamControlPanelContext.BusTripStations.Where(x => x.IsActive).OrderBy(x => x.Id).Skip(v * 999).Take(999).ToList();
                                                    if (check.Count == 0)
                                                        break;
                                                    streamWriter.WriteLine("Ready to push: BusTripStations");
                                                    // Each page is added to the time-series context and
                                                    // saved before the next page is read. A failing page
                                                    // is logged and the loop moves on to the next page,
                                                    // so the failed rows are not retried.
                                                    oPMInfluxDBContext.BusTripStations.AddRange(check);
                                                    var ok2 = await oPMInfluxDBContext.SaveTableAsync();
                                                    streamWriter.WriteLine("Saving state: " + ok2.ToString());
                                                }
                                                catch (Exception ex)
                                                {
                                                    streamWriter.WriteLine("-----------------------");
                                                    streamWriter.WriteLine(ex.Message);
                                                    streamWriter.WriteLine($"{DateTime.UtcNow.AddHours(localOffset.Hours)}: Ticket Sales Save State exception: ");
                                                    streamWriter.WriteLine("-----------------------");
                                                }
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            streamWriter.WriteLine("-----------------------");
                                            streamWriter.WriteLine(ex.Message);
                                            streamWriter.WriteLine($"{DateTime.UtcNow.AddHours(localOffset.Hours)}: BusTripStations Save State exception: ");
                                            streamWriter.WriteLine("-----------------------");
                                        }
                                        // Reads active ticket-sales IDs in windows of 3000, for up
                                        // to 201 windows, and stops when a window comes back
                                        // empty.
                                        for (int listOf3000Area = 0; listOf3000Area <= 200; listOf3000Area++)
                                        {
                                            var CurrentTicketSalesId = retailCamControlPanelContext.BusTicketSalesDatas.Where(x => x.IsActive).OrderBy(x => x.Id).Skip(listOf3000Area * 3000)
                                            .Take(3000).Select(x => x.Id).ToList();
                                            streamWriter.WriteLine("CurrentTicketSalesId: " + CurrentTicketSalesId.Count.ToString());
                                            if (CurrentTicketSalesId.Count == 0)
                                            {
                                                break;
                                            }
                                            // Splits the current 3000-ID window into batches of
                                            // 50. The 61 iterations (0..60) reach 3050 rows, so a
                                            // full window fills batches 0..59 and batch 60 is
                                            // empty and breaks.
                                            for (int listOf50Area = 0; listOf50Area <= 60; listOf50Area++)
                                            {
                                                var BusTickSalesInBatchOf50 = retailCamControlPanelContext.BusTicketSalesDatas.Where(x => CurrentTicketSalesId.Contains(x.Id))
                                                    .OrderBy(x => x.Id).Skip(listOf50Area * 50).Take(50).ToList();
                                                streamWriter.WriteLine("BusTickSalesInBatchOf50: " + BusTickSalesInBatchOf50.Count.ToString());
                                                if (BusTickSalesInBatchOf50.Count == 0)
                                                {
                                                    break;
                                                }
                                                // Each batch gets up to three attempts, each
                                                // re-adding the batch and saving. A success breaks
                                                // out; after the third failure the batch is logged
                                                // and the loop moves to the next batch.
                                                for (int failedProcessCount = 1; failedProcessCount <= 3; failedProcessCount++)
                                                {
                                                    try
                                                    {
                                                        oPMInfluxDBContext.BusTicketSalesDatas.AddRange(BusTickSalesInBatchOf50);
                                                        var ok2 = await oPMInfluxDBContext.SaveTableAsync();
                                                        streamWriter.WriteLine("Saving state:" + ok2.ToString());
                                                        break;
                                                    }
                                                    catch (Exception ex)
                                                    {
                                                        // Attempts 1 and 2 log a retry notice; attempt 3
                                                        // logs that retrying has ended.
                                                        if (failedProcessCount < 3)
                                                        {
                                                            streamWriter.WriteLine("-----------------------trying again " + failedProcessCount.ToString() + " out of " + "3" + "-----------------------");
                                                            streamWriter.WriteLine(ex.Message);
                                                            streamWriter.WriteLine($"{DateTime.UtcNow.AddHours(localOffset.Hours)}: BusTickSales Save State exception: ");
                                                        }
                                                        else
                                                        {
                                                            streamWriter.WriteLine("-----------------------ended Trying for pushing trying again " + failedProcessCount.ToString() + " out of " + "3" + "-----------------------");
                                                            streamWriter.WriteLine(ex.Message);
                                                            streamWriter.WriteLine($"{DateTime.UtcNow.AddHours(localOffset.Hours)}: BusTickSales Save State exception: ");
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        // The pushes above read the whole tables, not this date's
                                        // rows, so one date's pass pushes everything once.
                                        break;
                                    }
                                    // Leaves the route loop after the first route, so at most one
                                    // route's first date triggers the push.
                                    break;
                                }
                            }
                            // Reached only if the pass above completed without throwing. An
                            // exception skips this break, so the catch logs it and the year loop
                            // goes on to the next year and runs the whole push again.
                            break;
                        }
                        catch (Exception ex)
                        {
                            // Logs a failure for this year iteration with its stack trace and
                            // keeps looping instead of rethrowing.
                            streamWriter.WriteLine("ex: " + ex.Message + ", stactrace: " + ex.StackTrace);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Catches anything thrown outside the year loop's own try, such as the company
                    // queries, so the method still writes the closing separator and returns
                    // normally.
                    streamWriter.WriteLine("GenerateBusEPSDataForDruid failed at" + ex.Message + ", stactrace: " + ex.StackTrace);
                }
                streamWriter.WriteLine("=========================================");
            }
            return dataToReturn;
        }

        /// <summary>
        /// Runs the migration-list call for both contexts and returns a new, empty ResponseVM;
        /// neither parameter is read.
        /// </summary>
        public async Task<ResponseVM> ProcessBusData(IEnumerable<long> BranchIDToPostProcess = null, IEnumerable<string> serialWithDate = null)
        {
            typeof(RetailCamControlPanelContext).GetMigrationList<RetailCamControlPanelContext>(PMSqlConfig.MigrationSettings());
            typeof(TimeseriesDBContext).GetMigrationList<TimeseriesDBContext>(PMInfluxDBConfig.MigrationSettings());
            var ResponseVM = new ResponseVM();
            return ResponseVM;

        }
        /// <summary>
        /// Returns 23:59:59 on yesterday's date, where "now" is UtcNow shifted by the whole hours
        /// of the local offset.
        /// </summary>
        public DateTime DayYesterdayEndForHumans()
        {
            TimeSpan localOffset = TimeZoneInfo.Local.GetUtcOffset(DateTime.Now);
            return DateTime.UtcNow.AddHours(localOffset.Hours).AddDays(-1).Date.Add(new TimeSpan(23, 59, 59));
        }
        /// <summary>
        /// Returns midnight at the start of yesterday, using the same hour-only offset as the
        /// end-of-day helper.
        /// </summary>
        public DateTime DayYesterdayStartForHumans()
        {
            TimeSpan localOffset = TimeZoneInfo.Local.GetUtcOffset(DateTime.Now);
            return DateTime.UtcNow.AddHours(localOffset.Hours).AddDays(-1).Date;
        }
        public DateTime WeekStartForHumans()
        {
            TimeSpan localOffset = TimeZoneInfo.Local.GetUtcOffset(DateTime.Now);
            // (DayOfWeek + 6) % 7 counts days since Monday: Sunday 0 becomes 6, Monday becomes 0
            // and Wednesday 3 becomes 2. Subtracting that count gives this week's Monday at
            // midnight.
            return DateTime.UtcNow.AddHours(localOffset.Hours).AddDays(-((System.Convert.ToInt32(DateTime.UtcNow.AddHours(localOffset.Hours).DayOfWeek) + 6) % 7)).Date;
        }
        public DateTime WeekEndForHumans()
        {
            TimeSpan localOffset = TimeZoneInfo.Local.GetUtcOffset(DateTime.Now);
            // Adds 6 minus the days since Monday to reach Sunday, then sets the time to 23:59:59;
            // on a Wednesday this adds 4 days.
            return DateTime.UtcNow.AddHours(localOffset.Hours).AddDays(6 - (System.Convert.ToInt32(DateTime.UtcNow.AddHours(localOffset.Hours).DayOfWeek) + 6) % 7).Date.Add(new TimeSpan(23, 59, 59));
        }

        /// <summary>
        /// A null platformType leaves out the platform clause; otherwise it is appended after the
        /// position state.
        /// </summary>
        private string CalculateThisTaskTitle(bool completedStatus, string positionState, string platformType)
        {
            if (completedStatus == true)
            {
                return platformType == null ? "Yay, seems like no issues for position state: " + positionState : "Yay, seems like no issues for position state: " + positionState + " on platform: " + platformType;
            }
            else
            {
                return platformType == null ? "Some issues persists for position state: " + positionState : "Some issues persists for position state:" + positionState + " on platform: " + platformType;
            }
        }
        private string CalculateThisTaskNotes(float iSDRecall, int numberOfPosStateObservations, float accuracyThreshold, string positionState, string platformType)
        {
            var iSDRecallInPercent = iSDRecall * 100;
            // Converts the fractional recall to percent and scales it by the observation count,
            // rounding up. For example, 0.9 with 7 observations gives 90 * 7 / 100 = 6.3, which
            // becomes 7 correct.
            var auditResultInNumber = Convert.ToInt32(Math.Ceiling(iSDRecallInPercent * numberOfPosStateObservations / 100));
            // The percent is shown rounded to a whole number, for example 90%, while the threshold
            // uses the float's default text, for example 85%.
            var auditResultInPercent = iSDRecallInPercent.ToString("0") + "%";
            var accuracyThresholdInPercent = accuracyThreshold + "%";
            // The threshold is compared on the 0–100 scale, so a threshold of 85 is met by a
            // recall of 0.9 (90) and missed by 0.8 (80). On equality the "meets" text is chosen.
            if (iSDRecallInPercent >= accuracyThreshold)
            {
                return platformType == null ? positionState + " was auditted " + numberOfPosStateObservations.ToInt().ToString() + " times and " + auditResultInNumber.ToString() + " times it was correct. This meets the " + accuracyThresholdInPercent + " target (" + auditResultInPercent + ") "
                    : positionState + " was auditted " + numberOfPosStateObservations + " times and " + auditResultInNumber + " times it was correct. This meets the " + accuracyThresholdInPercent + " target (" + auditResultInPercent + ") " + "For Platform Type: " + platformType;
            }
            else
            {
                return platformType == null ? positionState + " was auditted " + numberOfPosStateObservations + " times and " + auditResultInNumber + " times it was correct. This does not meet the " + accuracyThresholdInPercent + " target (" + auditResultInPercent + ")" :
                   positionState + " was auditted " + numberOfPosStateObservations + " times and " + auditResultInNumber + " times it was correct. This does not meet the " + accuracyThresholdInPercent + " target (" + auditResultInPercent + ")" + "For Platform Type: " + platformType;
            }
        }
    }
}
