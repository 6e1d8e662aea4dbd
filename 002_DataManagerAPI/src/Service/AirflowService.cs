/*
 * Schedules, cancels and feeds Airflow work for the service. OperatingHourCheckpointFor12am finds
 * branches whose local clock has just passed midnight. For each metric that asks for one, it
 * publishes a checkpoint message per branch and per area through a Pulsar helper.
 * CreateWorkspaceAirflowDagTask triggers three DAG runs for a room booking.
 * DeleteWorkspaceAirflowDagTask later finds and deletes the runs whose ids contain both the
 * upper-cased booking id and this server's GUID. AirflowUploadFile copies a local file to the
 * Airflow host over SCP, using connection details stored in the database.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json;
using NodaTime;
using NodaTime.Text;
using RestSharp;
using Renci.SshNet;
using Newtonsoft.Json.Linq;
using DataManagerAPI.Helpers;
using DataManagerAPI.ViewModels;
using DataManagerAPI.Databases.RetailCamControlPanel;
using static DataManagerAPI.Helpers.Utility;
using System.Collections.Concurrent;

namespace DataManagerAPI.Service
{
    public class AirflowService : IAirflowService
    {
        //dag ids variabale
        public static readonly string SyncBookingDetails_DagId = "sync-booking-details";
        /// <summary>
        /// Each id names the DAG both when a run is triggered and when runs are listed and deleted,
        /// so the trigger and delete paths must use the same value.
        /// </summary>
        public static readonly string CheckBookedRoomOccupancy_DagId = "check-booked-room-occupancy";
        public static readonly string CheckRoomAvailability_DagId = "check-room-availability";

        /// <summary>
        /// Database context for branch local times, areas and system settings; it is the only
        /// per-instance state.
        /// </summary>
        private readonly RetailCamControlPanelContext _rccpContext;

        public AirflowService(RetailCamControlPanelContext rccpContext)
        {
            _rccpContext = rccpContext;
        }

        /// <summary>
        /// Returns IsSuccessful true when no branch is in the window or every send completes.
        /// Message is null in the first case and otherwise a serialized collection of per-send
        /// results in no fixed order. Any throw from a query or a send, including a faulted task
        /// surfaced by Task.WhenAll, is caught and recorded in ErrorMessage with IsSuccessful left
        /// false.
        /// </summary>
        public async Task<ResponseVM> OperatingHourCheckpointFor12am()
        {
            ResponseVM result = new ResponseVM();
            result.IsSuccessful = false;

            try
            {
                DateTime CurrentTime = DateTime.Now.Date;
                // Parse gives today's date at these times, but only TimeOfDay is compared below.
                // The window is therefore 00:00 inclusive to 00:05 exclusive of each branch's
                // stored local time: 00:04:59 matches and 00:05:00 does not; branches with no
                // local time are skipped.
                DateTime CompareStartTime = DateTime.Parse("00:00");
                DateTime CompareEndTime = DateTime.Parse("00:05");

                List<BranchCurrentLocalTimeInfo> BranchCurrentLocalTimeInfoList = _rccpContext.BranchCurrentLocalTimeInfo.Where(w => w.CurrentLocalTime.HasValue &&
                                                                                                                                    w.CurrentLocalTime.Value.TimeOfDay >= CompareStartTime.TimeOfDay &&
                                                                                                                                    w.CurrentLocalTime.Value.TimeOfDay < CompareEndTime.TimeOfDay).ToList();

                if (BranchCurrentLocalTimeInfoList.Count() > 0)
                {
                    List<long> BranchIdList = BranchCurrentLocalTimeInfoList.Select(s => s.BranchId).ToList();

                    // Areas come only from the matched branches, and deleted areas get no
                    // checkpoint.
                    List<Ffareas> AreaList = _rccpContext.Ffareas.Where(w => BranchIdList.Contains(w.BranchId) && !w.IsDeleted).ToList();

                    //populate send list
                    List<MetricCodeViewModel> MetricList = MetricHelper.GetList;
                    // A concurrent collection is needed because the async sends below run at the
                    // same time and each adds its result when it finishes.
                    ConcurrentBag<string> Message = new ConcurrentBag<string>();
                    List<Task> SendTasks = new List<Task>();
                    // Times are truncated to the hour, so a local time of 00:03:27 is sent as that
                    // day's 00:00:00. Every area payload uses these times from the first matched
                    // branch rather than from its own branch.
                    string CurrentUtcTimeString = BranchCurrentLocalTimeInfoList.FirstOrDefault().CurrentUtcTime.Value.ToString("yyyy-MM-dd HH:00:00");
                    string CurrentLocalTime = BranchCurrentLocalTimeInfoList.FirstOrDefault().CurrentLocalTime.Value.ToString("yyyy-MM-dd HH:00:00");

                    MetricList.ForEach(Metric =>
                    {
                        if (Metric.NeedChkPntOn12am == true)
                        {
                            // AddRange enumerates the async lambdas, which starts each send
                            // immediately; WhenAll below waits for them. Site topics get the
                            // branch id substituted for the metric's {BranchId} placeholder.
                            SendTasks.AddRange(BranchCurrentLocalTimeInfoList.Select(async (item) =>
                            {
                                CameraLiveOccupancyData payload = new CameraLiveOccupancyData
                                {
                                    InValue = -1
                                                ,
                                    OutputTopicName = Metric.SiteOutputTopicName.Replace("{BranchId}", item.BranchId.ToString())
                                                ,
                                    UploadedUTCDateTime = item.CurrentUtcTime.Value.ToString("yyyy-MM-dd HH:00:00")
                                                ,
                                    UploadedLocalDateTime = item.CurrentLocalTime.Value.ToString("yyyy-MM-dd HH:00:00")
                                                ,
                                    DataType = "OPHOUR_CHKPNT"
                                };

                                ResponseWithDataVM<DotPulsar.MessageId> response = await DataManagerAPI.Helpers.Utility.SendByPulsarClient("ffc-liveoccupancydata", DataManagerAPI.Helpers.Utility.ConvertModelToString(payload, false), "default");

                                Message.Add(DataManagerAPI.Helpers.Utility.ConvertModelToString(response.Data, false) + Environment.NewLine);
                            }));

                            // One more message per area, with the area id in the {AreaId}
                            // placeholder. With M flagged metrics, N matched branches and A areas,
                            // M×(N+A) messages are sent.
                            SendTasks.AddRange(AreaList.Select(async (item) =>
                            {
                                CameraLiveOccupancyData payload = new CameraLiveOccupancyData
                                {
                                    InValue = -1
                                                ,
                                    OutputTopicName = Metric.AreaOutputTopicName.Replace("{AreaId}", item.Id.ToString())
                                                ,
                                    UploadedUTCDateTime = CurrentUtcTimeString
                                                ,
                                    UploadedLocalDateTime = CurrentLocalTime
                                                ,
                                    DataType = "OPHOUR_CHKPNT"
                                };

                                ResponseWithDataVM<DotPulsar.MessageId> response = await DataManagerAPI.Helpers.Utility.SendByPulsarClient("ffc-liveoccupancydata", DataManagerAPI.Helpers.Utility.ConvertModelToString(payload, false), "default");

                                Message.Add(DataManagerAPI.Helpers.Utility.ConvertModelToString(response.Data, false) + Environment.NewLine);
                            }));
                        }
                    }
                    );

                    // If any send fails, WhenAll rethrows and the catch records it, though other
                    // messages may already have been published.
                    await Task.WhenAll(SendTasks);

                    result.Message = DataManagerAPI.Helpers.Utility.ConvertModelToString(Message, false);
                }

                result.IsSuccessful = true;
            }
            catch (Exception ex)
            {
                result.ErrorMessage = DataManagerAPI.Helpers.Utility.ConvertModelToString(ex, false);
            }

            return result;
        }

        /// <summary>
        /// All three triggers are called even if an earlier one fails, because their results are
        /// only combined at the end. Exceptions from the helpers are not caught here and reach the
        /// caller.
        /// </summary>
        public bool CreateWorkspaceAirflowDagTask(ReturnRoomBookingObj bookingSchedule)
        {
            bool result = false;

            //schedule sync booking detail dag
            string syncBookingDetailId = Utility.GenerateRunDagId(SyncBookingDetails_DagId, bookingSchedule.BookingId.ToString());
            TriggerDagPayload syncDagPayload = new TriggerDagPayload
            {
                dag_run_id = syncBookingDetailId
            ,
                execution_date = bookingSchedule.ScheduleStartDateTimeUTC.AddMinutes(-2).ToString("yyyy-MM-ddTHH:mm:ss." + DateTime.UtcNow.Millisecond.ToString("D3") + "Z")
            ,
                conf = new TriggerDagConfigPayload { BookingScheduleId = bookingSchedule.BookingId.ToString() }
            };
            var syncPayload = syncDagPayload;
            ResponseVM syncTask = Utility.TriggerAirflowDAG(SyncBookingDetails_DagId, syncPayload.Serialize(false));

            //schedule check booked room occupancy dag
            string checkBookedOccupancyId = Utility.GenerateRunDagId(CheckBookedRoomOccupancy_DagId, bookingSchedule.BookingId.ToString());
            // The occupancy check runs at the booking start and receives the room as AreaId.
            TriggerDagPayload checkBookedDagPayload = new TriggerDagPayload
            {
                dag_run_id = checkBookedOccupancyId
            ,
                execution_date = bookingSchedule.ScheduleStartDateTimeUTC.ToString("yyyy-MM-ddTHH:mm:ss." + DateTime.UtcNow.Millisecond.ToString("D3") + "Z")
            ,
                conf = new TriggerDagConfigPayload { BookingScheduleId = bookingSchedule.BookingId.ToString(), AreaId = bookingSchedule.RoomId }
            };
            var checkBookedPayload = checkBookedDagPayload;
            ResponseVM checkBookedTask = Utility.TriggerAirflowDAG(CheckBookedRoomOccupancy_DagId, checkBookedPayload.Serialize(false));

            //schedule check room availability dag
            string checkRoomAvailabilityId = Utility.GenerateRunDagId(CheckRoomAvailability_DagId, bookingSchedule.BookingId.ToString());
            BookingScheduleVM bookingScheduleVM = new BookingScheduleVM
            {
                IsOccupied = false
                                ,
                BookingScheduleId = bookingSchedule.BookingId.ToString()
            };
            // The availability check runs immediately and carries the room and device serials, but
            // no booking id, in its conf.
            TriggerDagPayload dagPayload = new TriggerDagPayload
            {
                dag_run_id = checkRoomAvailabilityId
                                ,
                execution_date = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss." + DateTime.UtcNow.Millisecond.ToString("D3") + "Z")
                                ,
                conf = new TriggerDagConfigPayload { AreaId = bookingSchedule.RoomId, EslSerial = bookingSchedule.EslSerial, FfcSerial = bookingSchedule.FfcSerial }
            };
            var payload = dagPayload;
            ResponseVM checkRoomAvailabilityTask = Utility.TriggerAirflowDAG(CheckRoomAvailability_DagId, payload.Serialize(false));

            // Scheduling succeeds only when all three triggers do.
            result = syncTask.IsSuccessful && checkBookedTask.IsSuccessful && checkRoomAvailabilityTask.IsSuccessful;
            return result;
        }

        /// <summary>
        /// With the default Guid.Empty nothing is deleted, yet true is returned. Otherwise each of
        /// the three DAGs is listed and its runs for this booking and server are deleted. Results
        /// of the individual deletes are ignored. Any exception makes the method return false,
        /// possibly after some runs were already deleted.
        /// </summary>
        public bool DeleteWorkspaceAirflowDagTask(Guid BookingId = new Guid())
        {
            bool result = false;

            try
            {
                if (BookingId != Guid.Empty)
                {
                    string thisServerGUID = Utility.getCurrentServerGUID();

                    //sync booking detail dag
                    ResponseVM dagRunsResponse = Utility.GetDagRuns(SyncBookingDetails_DagId);
                    // An empty Message yields no run list, and this DAG is skipped.
                    DagRunObj dagRuns = !string.IsNullOrEmpty(dagRunsResponse.Message) ? Newtonsoft.Json.JsonConvert.DeserializeObject<DagRunObj>(dagRunsResponse.Message) : null;
                    if (dagRuns != null)
                    {
                        // Only for the sync DAG is the match limited to runs whose execution date
                        // is still in the future; the other two DAGs delete matching runs
                        // regardless of date.
                        List<DagRunsVM> existDagRunIds = dagRuns.dag_runs.Where(w => w.dag_run_id.Contains(BookingId.ToString().ToUpper()) && w.dag_run_id.Contains(thisServerGUID) && Utility.ConvertToDateTIme(w.execution_date) > DateTime.UtcNow).ToList();
                        List<string> dagRunIds = existDagRunIds.Select(s => s.dag_run_id).ToList();

                        dagRunIds.ForEach(x =>
                        {
                            ResponseVM deleteDagRunResponse = Utility.DeleteAirflowDag(SyncBookingDetails_DagId, x);
                        });
                    }

                    //check booking occupancy dag
                    ResponseVM dagBookedRoomOccupancyRunsResponse = Utility.GetDagRuns(CheckBookedRoomOccupancy_DagId);
                    DagRunObj dagBookedRoomOccupancyRuns = !string.IsNullOrEmpty(dagBookedRoomOccupancyRunsResponse.Message) ? Newtonsoft.Json.JsonConvert.DeserializeObject<DagRunObj>(dagBookedRoomOccupancyRunsResponse.Message) : null;
                    if (dagBookedRoomOccupancyRuns != null)
                    {
                        List<DagRunsVM> existBookedRoomOccupancyDagRunIds = dagBookedRoomOccupancyRuns.dag_runs.Where(w => w.dag_run_id.Contains(BookingId.ToString().ToUpper()) && w.dag_run_id.Contains(thisServerGUID)).ToList();
                        List<string> bookedRoomOccupancyDagRunIds = existBookedRoomOccupancyDagRunIds.Select(s => s.dag_run_id).ToList();

                        bookedRoomOccupancyDagRunIds.ForEach(x =>
                        {
                            ResponseVM deleteBookedRoomOccupancyDagRunResponse = Utility.DeleteAirflowDag(CheckBookedRoomOccupancy_DagId, x);
                        });
                    }

                    //check room availability dag
                    ResponseVM checkRoomAvailabilityDagsRunsResponse = Utility.GetDagRuns(CheckRoomAvailability_DagId);
                    DagRunObj checkRoomAvailabilityDagRuns = !string.IsNullOrEmpty(checkRoomAvailabilityDagsRunsResponse.Message) ? Newtonsoft.Json.JsonConvert.DeserializeObject<DagRunObj>(checkRoomAvailabilityDagsRunsResponse.Message) : null;
                    if (checkRoomAvailabilityDagRuns != null)
                    {
                        List<DagRunsVM> existCheckRoomAvailabilityDagRunIds = checkRoomAvailabilityDagRuns.dag_runs.Where(w => w.dag_run_id.Contains(BookingId.ToString().ToUpper()) && w.dag_run_id.Contains(thisServerGUID)).ToList();
                        List<string> checkRoomAvailabilityDagRunIds = existCheckRoomAvailabilityDagRunIds.Select(s => s.dag_run_id).ToList();

                        checkRoomAvailabilityDagRunIds.ForEach(x =>
                        {
                            ResponseVM checkRoomAvailabilityDeleteDagRunResponse = Utility.DeleteAirflowDag(CheckRoomAvailability_DagId, x);
                        });

                    }
                }

                result = true;
            }
            catch (Exception)
            {

            }

            return result;
        }
        
        /// <summary>
        /// Reads the AirflowSCP setting as JSON holding host, port, user, key path, passphrase and
        /// remote path, then uploads over SCP. First throws when the setting is missing, and
        /// connection or file errors propagate to the caller.
        /// </summary>
        public void AirflowUploadFile(string localDirectory, string fileName)
        {
            var AirflowSCP = _rccpContext.SystemSettings.Where(w => "AirflowSCP".Equals(w.SettingName))
                                                            .Select(s => s.SettingValue).First();

            var scpDetail = JToken.Parse(AirflowSCP);

            // The key path from the setting is appended to Utility.Root() to locate the key file.
            var keyFile = new PrivateKeyFile[]
            {
                new PrivateKeyFile(Utility.Root() + scpDetail["SshPrivateKeyPath"].ToObject<string>(), scpDetail["PrivateKeyPassphrase"].ToObject<string>())
            };

            using (ScpClient scpClient = new ScpClient(scpDetail["HostName"].ToObject<string>(), scpDetail["PortNumber"].ToObject<int>(), scpDetail["UserName"].ToObject<string>(), keyFile))
            {
                // Connect must succeed before Upload; the using block disposes the client
                // afterwards.
                scpClient.Connect();

                // Paths are joined by plain concatenation, so localDirectory and RemotePath must
                // end with a separator: "/data/" plus "a.py" opens "/data/a.py".
                using (Stream s = System.IO.File.OpenRead(localDirectory + fileName))
                {
                    scpClient.Upload(s, scpDetail["RemotePath"].ToObject<string>() + fileName);
                }
            }
        }
    }
}
