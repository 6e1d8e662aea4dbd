/*
 * Pulls GPS and passenger-counting readings for buses in windows of trip-link ids. For each window
 * it stores passenger-flow rows, new bus rows and last-seen snapshots, then clears the branch
 * local-time table. RetrieveBusVinOdometerSpeedData drives the loop: it fetches one window, hands
 * the parsed lists to HandleBusVinOdometerSpeedData, and then rebuilds last-seen rows from the bus
 * table. Both methods read BranchCurrentLocalTimeInfo and can delete all of it, so the order of
 * reads and deletes decides which local times are used. RetrieveStationCountingValues sends the
 * oldest inactive ticket-sales rows out, while HandleStationCountingValuesData records a device
 * command transaction around a camera post.
 */
using DataManagerAPI.Databases.DataManager;
using DataManagerAPI.Databases.RetailCamControlPanel;
using DataManagerAPI.ViewModels;
using Microsoft.EntityFrameworkCore;
using Minio;
using Minio.DataModel;
using Minio.Exceptions;
using Newtonsoft.Json;
using QRCoder;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Linq;
using System.Threading.Tasks;
using DataManagerAPI.Helpers;
using static DataManagerAPI.EnumItem.Enums;
using BusData = DataManagerAPI.Databases.DataManager.BusData;
using DbContext = DataManagerAPI.Databases.DataManager.DBContext;


namespace DataManagerAPI.Service
{
    public partial class DataRetrieverService
    {
        #region WebApi Calls

        /// <summary>
        /// mevcut api call çalıştırılıyor
        /// </summary>
        public async Task<bool> RetrieveBusVinOdometerSpeedData(List<string> serialsUpdatedBusBusTripLink)
        {

            // Batches are read in windows of 50 BusBusTripLink ids. For index 0 the window is ids
            // 0 to 49 and for index 1 it is 50 to 99.
            var index = 0;

            do
            {
                // A new context is opened for each window and disposed at its end, so entities
                // tracked in one window do not carry into the next.
                using (var dbCtx = DBContext.Get())
                {
                    // On later windows this reads whatever the table holds after the clear at the
                    // end of the previous window.
                    var lastItemsFromEachBranch = dbCtx.BranchCurrentLocalTimeInfo.ToList();

                    // Ids are filtered on the raw range, so gaps in BusBusTripLinkId just give a
                    // smaller or empty serial list, and an empty list is still sent on.
                    var serials = dbCtx.BusBusTripLink
                        .Where(x => x.BusBusTripLinkId >= index * 50 && x.BusBusTripLinkId < index * 50 + 50)
                        .Select(x => x.Serial)
                        .ToList();

                    var gpsAndCountingData = GetBusVinOdometerSpeedData(serials, lastItemsFromEachBranch);

                    // An empty array ends the whole run with false; a non-empty one needs GPS JSON
                    // at index 0 and counting JSON at index 1, or indexing element 1 throws.
                    if (gpsAndCountingData.Length == 0)
                        return false;

                    List<BusGPSData> busGPSDatas = JsonConvert.DeserializeObject<List<BusGPSData>>(gpsAndCountingData[0]);
                    List<BusCountingData> busCountingDatas = JsonConvert.DeserializeObject<List<BusCountingData>>(gpsAndCountingData[1]);

                    // This second snapshot is taken before HandleBusVinOdometerSpeedData runs,
                    // because that method can delete every BranchCurrentLocalTimeInfo row; the
                    // site pairing below uses these earlier times.
                    var deleteFirstItemList = dbCtx.BranchCurrentLocalTimeInfo.ToList();

                    bool result = false;
                    // A false result from the handler ends the whole run, leaving the remaining
                    // windows unread.
                    result = HandleBusVinOdometerSpeedData(busGPSDatas, busCountingDatas);

                    if (result == false)
                        return false;

                    // Duplicate serials are collapsed; this set drives the last-seen delete, the
                    // bus lookup and the bulk update below.
                    var serialsForBus = busGPSDatas.Select(x => x.serial).ToHashSet<string>().ToList<string>();
                    // Old last-seen rows for these serials are removed so the insert below
                    // replaces them.
                    dbCtx.BusLastSeen.Where(x => serialsForBus.Contains(x.Serial)).Delete();

                    var busData = dbCtx.BusData;
                    var branchCurrentLocalTimeInfo = deleteFirstItemList;

                    // Bus rows are materialized first so they can be matched against the in-memory
                    // snapshot by SiteId; each gets the first local-time row of its site, or null.
                    // There is one entry per BusData row, so a serial with several rows yields
                    // several last-seen rows.
                    var the = busData.Where(b => serialsForBus.Contains(b.Serial)).ToList()
                    .Select(b => new
                    {
                        BusData = b,
                        CurrentLocalTimeInfo = branchCurrentLocalTimeInfo
                            .FirstOrDefault(cl => cl.SiteId == b.SiteId)
                    }).ToList();

                    List<BusLastSeen> busLastSeens = new List<BusLastSeen>();
                    foreach (var item in the)
                    {
                        if (item.CurrentLocalTimeInfo != null)
                        {
                            // Mod dates later than the site's local time are pulled back to it:
                            // with local time 10:00, a ModDateGps of 10:05 becomes 10:00 while
                            // 09:50 stays. Both dates must be non-null, since .Value throws
                            // otherwise.
                            if (item.CurrentLocalTimeInfo.LocalTime < item.BusData.ModDateGps.Value)
                            {
                                item.BusData.ModDateGps = item.CurrentLocalTimeInfo.LocalTime;
                            }

                            if (item.CurrentLocalTimeInfo.LocalTime < item.BusData.ModDateOdo.Value)
                            {
                                item.BusData.ModDateOdo = item.CurrentLocalTimeInfo.LocalTime;
                            }
                            busLastSeens.Add(new BusLastSeen()
                            {
                                ModDateGps = item.BusData.ModDateGps.Value,
                                ModDateOdo = item.BusData.ModDateOdo.Value,
                                InsDate = item.CurrentLocalTimeInfo.LocalTime,
                                InsUser = "System",
                                SiteId = item.BusData.SiteId,
                                Velocity = 0,
                                Serial = item.BusData.Serial,

                                Odometer = item.BusData.Odometer,
                                Latitude = item.BusData.Latitude,
                                Longitude = item.BusData.Longitude
                            });
                        }
                        else
                        {
                            // Without a local-time row for the site, the insert date comes from
                            // Utility.Util.GetTime() and the mod dates are used unclamped.
                            busLastSeens.Add(new BusLastSeen()
                            {
                                ModDateGps = item.BusData.ModDateGps.Value,
                                ModDateOdo = item.BusData.ModDateOdo.Value,
                                InsDate = Utility.Util.GetTime(),
                                InsUser = "System",
                                SiteId = item.BusData.SiteId,
                                Velocity = 0,
                                Serial = item.BusData.Serial,

                                Odometer = item.BusData.Odometer,
                                Latitude = item.BusData.Latitude,
                                Longitude = item.BusData.Longitude
                            });
                        }

                    }
                    dbCtx.BulkInsert(busLastSeens);

                    // Each column is set from the first BusData row with the same serial. The two
                    // mod dates keep the later of that row's value and the row being updated, so
                    // 09:00 against 09:30 keeps 09:30.
                    dbCtx.BusData.Where(x => serialsForBus.Contains(x.Serial)).Update(x => new BusData
                    {
                        Serial = busData.Where(e => x.Serial == e.Serial).Select(y => y.Serial).FirstOrDefault(),
                        AverageSpeed = busData.Where(e => x.Serial == e.Serial).Select(y => y.AverageSpeed).FirstOrDefault(),
                        Latitude = busData.Where(e => x.Serial == e.Serial).Select(y => y.Latitude).FirstOrDefault(),
                        Longitude = busData.Where(e => x.Serial == e.Serial).Select(y => y.Longitude).FirstOrDefault(),
                        MaximumSpeed = busData.Where(e => x.Serial == e.Serial).Select(y => y.MaximumSpeed).FirstOrDefault(),
                        ModDateGps = busData.Where(e => x.Serial == e.Serial).Select(y => y.ModDateGps.Value <= x.ModDateGps ? x.ModDateGps : y.ModDateGps).FirstOrDefault(),
                        ModDateOdo = busData.Where(e => x.Serial == e.Serial).Select(y => y.ModDateOdo.Value <= x.ModDateOdo ? x.ModDateOdo : y.ModDateOdo).FirstOrDefault(),
                        NumberOfPassangerIn = busData.Where(e => x.Serial == e.Serial).Select(y => y.NumberOfPassangerIn).FirstOrDefault(),
                        NumberOfPassangerOut = busData.Where(e => x.Serial == e.Serial).Select(y => y.NumberOfPassangerOut).FirstOrDefault(),
                        Odometer = busData.Where(e => x.Serial == e.Serial).Select(y => y.Odometer).FirstOrDefault(),
                    });

                    // The predicate matches every row, so the whole local-time table is emptied
                    // before the next window reads it.
                    dbCtx.BranchCurrentLocalTimeInfo.Where(x => 0 == 0).Delete();

                    // The loop goes on only while the batch returned GPS rows. An empty GPS list
                    // ends the run with true.
                    if (busGPSDatas.Count > 0)
                    {
                        Console.WriteLine("Another loop started: " + busCountingDatas.Count);
                    }
                    else
                    {
                        return true;
                    }

                    index++;
                }


            } while (true);
        }




        /// <summary>
        /// Stores one passenger-flow row per counting item and one new BusData row per GPS item,
        /// pairing the lists by position. It returns true with no writes when the counting list is
        /// empty. It returns false when any counting item is dropped or on any logged exception.
        /// </summary>
        public bool HandleBusVinOdometerSpeedData(List<DataManagerAPI.ViewModels.BusGPSData> busGPSDatas,
List<DataManagerAPI.ViewModels.BusCountingData> busCountingDatas)
        {
            try
            {
                using DataManagerAPI.Databases.DataManager.DBContext dbCtx = DataManagerAPI.Databases.DataManager.DBContext.Get(); ;
                // All trip links are loaded once so each counting item's id can be matched in
                // memory.
                var startLinks = dbCtx.BusBusTripLink.ToList();

                var currentLocalTimeInfo = dbCtx.BranchCurrentLocalTimeInfo.ToList();

                var numberOfPassangerIns = new List<string>();
                var numberOfPassangerOuts = new List<string>();

                if (busCountingDatas.Count > 0)
                {
                    var maxDate = DateTime.Now;

                    // maxDate becomes the latest branch local time via the largest tick value, so
                    // rows at 10:00 and 12:30 give 12:30; with no rows it stays at DateTime.Now.
                    if (currentLocalTimeInfo != null && currentLocalTimeInfo.Count > 0)
                        maxDate = new DateTime(currentLocalTimeInfo.Max(x => x.LocalTime.Ticks));

                    foreach (var item in busCountingDatas)
                    {
                        // A skipped item is never counted, which makes the length check below
                        // fail.
                        if (item.modDate > maxDate)
                            continue;

                        try
                        {
                            // When no link matches item.id, startLink is null, reading SiteId
                            // throws, and the empty catch drops the item before its counts are
                            // recorded.
                            var startLink = startLinks.Where(x => x.BusBusTripLinkId == item.id).FirstOrDefault();
                            var SiteId = startLink.SiteId;

                            // Counts are kept as strings in two parallel lists indexed like the
                            // surviving items and parsed back when bus rows are built.
                            numberOfPassangerIns.Add(item.counting1.ToString());
                            numberOfPassangerOuts.Add(item.counting2.ToString());

                            PassangerFlowData passangerFlowData = new PassangerFlowData();
                            passangerFlowData.Count1 = item.counting1;
                            passangerFlowData.Count2 = item.counting2;
                            passangerFlowData.InsDate = item.modDate;
                            passangerFlowData.InsUser = "System";
                            passangerFlowData.Serial = item.serial;
                            passangerFlowData.SiteId = SiteId;
                            passangerFlowData.BusTripId = startLink.TripId;
                            passangerFlowData.BusTripStationLinkId = startLink.BusTripStationLinkId;
                            // Add only tracks the row; it is written by BulkSaveChanges after the
                            // length check.
                            dbCtx.PassangerFlowData.Add(passangerFlowData);

                        }
                        catch (Exception exx)
                        {
                        }
                    }
                    // Every counting item must survive and the GPS list must match in length. For
                    // example, three of each with one skipped gives two counts and returns false,
                    // and the unsaved passenger-flow rows are discarded with the context.
                    if (busGPSDatas.Count != numberOfPassangerIns.Count || busCountingDatas.Count != numberOfPassangerIns.Count)
                        return false;
                    dbCtx.BulkSaveChanges();

                    List<BusData> busDatas = new List<BusData>();
                    if (busGPSDatas.Count != busCountingDatas.Count)
                        return false;
                    // GPS item i takes the counts of counting item i, so both lists must arrive in
                    // matching order; both mod dates come from the GPS item.
                    for (int i = 0; i < busGPSDatas.Count; i++)
                    {
                        busDatas.Add(new BusData()
                        {
                            Serial = busGPSDatas[i].serial,
                            AverageSpeed = busGPSDatas[i].averageSpeed,
                            Latitude = busGPSDatas[i].lat,
                            Longitude = busGPSDatas[i].@long,
                            MaximumSpeed = busGPSDatas[i].maxSpeed,
                            ModDateGps = busGPSDatas[i].modDate,
                            ModDateOdo = busGPSDatas[i].modDate,
                            NumberOfPassangerIn = int.Parse(numberOfPassangerIns[i]),
                            NumberOfPassangerOut = int.Parse(numberOfPassangerOuts[i]),
                            Odometer = busGPSDatas[i].odometer,
                        });
                    }

                    if (busDatas.Count > 0)
                    {
                        // Every local-time row is cleared before the new bus rows go in, which is
                        // why the caller snapshots that table first.
                        dbCtx.BranchCurrentLocalTimeInfo.Where(x => 0 == 0).Delete();
                        dbCtx.BulkInsert(busDatas);
                    }
                }

                // An empty counting list comes straight here, so GPS data alone writes nothing yet
                // still returns true.
                return true;
            }
            catch (Exception ex)
            {
                Utility.Util.GetLogger().Error("Error in HandleBusVinOdometerSpeedData " + ex, ex);
                return false;
            }
        }



        public async Task<bool> RetrieveStationCountingValues()
        {
            using var dbCtx = DataManagerAPI.Databases.DataManager.DBContext.Get();

            var currentLocalTimeInfo = dbCtx.BranchCurrentLocalTimeInfo.ToList();

            // Up to 500 inactive rows are taken, oldest CalDate first; the result is false only
            // when the response reports failure.
            var busData = dbCtx.BusTicketSalesDatas
                .Where(x => !x.IsActive)
                .OrderBy(x => x.CalDate)
                .Take(500)
                .ToList();


            ResponseVM response = await DataRetrieverAPI.GetStationCountingValues(busData);

            if (response.Success == false)
                return false;

            // response.Data is serialized and read back to turn the untyped payload into
            // BusTicketSalesDatas objects.
            JsonConvert.DeserializeObject<List<BusTicketSalesDatas>>(JsonConvert.SerializeObject(response.Data)).ForEach(x =>
                {
                    var orj = busData.Where(c => c.BusTicketSalesDateId == x.BusTicketSalesDateId).FirstOrDefault();

                   
                });


            return true;
        }

        /// <summary>
        /// The method records a device command transaction and posts the ticket-sales data to
        /// cameras. It blocks on the post and reports success only when the post answers success and
        /// its transaction is saved.
        /// </summary>
        private async Task<ResponseVM> HandleStationCountingValuesData(List<BusTicketSalesDatas> busData)
        {
            try
            {
                using var dbCtx = DataManagerAPI.Databases.DataManager.DBContext.Get();

                // The transaction starts inactive with TryCount 100 and is only tracked here; it
                // is first written inside the task below.
                var deviceTransaction = new SiteDeviceCommandTransaction();
                deviceTransaction.ReqBody = JsonConvert.SerializeObject(busData);
                deviceTransaction.TryCount = 100;
                deviceTransaction.Deleted = false;
                deviceTransaction.Active = false;
                deviceTransaction.ReqUrl = "RetrieveStationCountingValues";
                deviceTransaction.InsDate = DateTime.Now;
                deviceTransaction.InsUser = "System";
                dbCtx.Add(deviceTransaction);
                bool posted = false;

                // The post and its continuation share dbCtx but run one after the other, and Wait
                // blocks until the continuation ends, so posted is set before it is read and the
                // context is still open while they use it.
                Task.Run(() =>
                {

                    try
                    {

                        string[] reqUrlParams = null;

                        // Saving here writes the pending transaction before the post is sent.
                        _ = dbCtx.BulkSaveChanges();

                        // PostToCamera gets null URL parameters; if anything in this block throws,
                        // the message is only printed and the task yields null.
                        return DataRetrieverAPI.PostToCamera(reqUrlParams, busData);
                    }
                    catch (Exception ex)
                    {
                        Console.Write("(OOO))))))) holaholaq hola " + ex.Message + "inner ex: " + ex.InnerException);
                    }

                    return null;
                }).ContinueWith((postTask) =>
                {
                    try
                    {
                        if (postTask == null)
                            return;

                        // A null result makes the .Data access throw, and the catch then leaves
                        // posted false.
                        deviceTransaction.CountingData = JsonConvert.SerializeObject(postTask.Result);
                        deviceTransaction.ResBody = JsonConvert.SerializeObject(new { Data = postTask.Result.Data });
                        // A completed post moves TryCount from 100 to 101.
                        deviceTransaction.TryCount += 1;
                        dbCtx.BulkSaveChanges();
                        posted = postTask.Result.Success;
                    }
                    catch (Exception ex)
                    {
                        Console.Write("no wayyy!?" + ex.Message + ex.InnerException);
                    }

                }).Wait();

                // The message is empty on success.
                return await Task.Run(() => { return new ResponseVM(null, posted, posted ? String.Empty : "Posting to the cameras failed"); });
            }
            catch (Exception exxx)
            {
                Console.Write(" 94565464 " + exxx.Message );
                // Exceptions from creating the context or transaction, or rethrown by Wait, return
                // failure carrying the serialized exception.
                return await Task.Run(() => { return new ResponseVM(null, false, $"Exception: {JsonConvert.SerializeObject(exxx)}"); });
            }
        }


        #endregion
    }

}
