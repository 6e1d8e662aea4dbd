/*
 * Records a manual ground-truth occupancy value for a branch or an area. The action resolves the
 * owning branch and works out the branch's local time from its time zone. It then picks an output
 * topic name from the people type and data level and publishes a GROUND_TRUTH record to a Pulsar
 * topic. When the publish call returns, the attempt is logged in OccupancyDataManualLogs with the
 * publish's success flag and any extra error information. The publish response is also what the
 * caller receives.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DataManagerAPI.Databases.RetailCamControlPanel;
using DataManagerAPI.EnumItem;
using DataManagerAPI.Helpers;
using DataManagerAPI.Service;
using DataManagerAPI.ViewModels;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore.Query;
using Newtonsoft.Json;

namespace DataManagerAPI.Controllers
{
    [ApiController]
    [Route("[controller]/[action]")]
    public class OccupancyController : ControllerBase
    {
        /// <summary>
        /// Built over the context supplied to the constructor, so the lookups and the log insert
        /// share that context.
        /// </summary>
        private readonly QueryDataService queryDataService;

        public OccupancyController(RetailCamControlPanelContext retailCamControlPanelContext)
        {
            queryDataService = new QueryDataService(retailCamControlPanelContext);
        }

        [HttpPost]
        public async Task<JsonResult> AddGroundTruthManualOccupancy(ManualOccupancyInputVM manualOccupancyInputVM)
        {
            ResponseVM response = new ResponseVM();
            // Only the AToken header is decoded here; a null result returns an unsuccessful
            // response before any lookup.
            var DecryptedAccessToken = Utility.DecryptHexAccessToken(null, Request.Headers["AToken"]);
            if (DecryptedAccessToken == null)
            {
                response.IsSuccessful = false;
                return response.ToJsonResult();
            }
            try
            {
                long branchID = 0;
                // For Area input, the branch comes from the area row. Branch and any other level
                // use DataID as the branch id directly. A missing or deleted area gives a null
                // row, and reading its BranchId throws into the catch.
                switch (manualOccupancyInputVM.DataLevel)
                {
                    case DataRetrievalLevel.Area:
                        {
                            var AreaInfo = queryDataService.GetFfareasWhere(w => w.Id == manualOccupancyInputVM.DataID && w.IsDeleted == false).FirstOrDefault();
                            branchID = AreaInfo.BranchId;
                            break;
                        }
                    case DataRetrievalLevel.Branch:
                    default:
                        {
                            branchID = manualOccupancyInputVM.DataID;
                            break;
                        }
                }

                // A missing or deleted branch yields null, and the Timezone read below then throws
                // into the catch.
                var branch = queryDataService.GetFfbranchesWhere(w => w.Id == branchID && w.IsDeleted == false).FirstOrDefault();

                // Checking branch timezone:
                TimeZoneInfo branchTimezone = FensaTix.Utility.TORTELIOUtility.OlsonTimeZoneToTimeZoneInfo(branch.Timezone);
                // The branch's Timezone string goes through two conversions in turn. Only when
                // both return null does the code fall back to UTC plus the branch's stored offset.
                bool useOffset = false;
                if (branchTimezone == null)
                {
                    branchTimezone = FensaTix.Utility.TORTELIOUtility.NodaTimeZoneToTimeZoneInfo(branch.Timezone);
                }
                if (branchTimezone == null)
                {
                    branchTimezone = TimeZoneInfo.Utc;
                    useOffset = true; // Use offset if 2 timezone system doesn't work
                }

                DateTime utcNow = DateTime.UtcNow;
                DateTime localNow = Utility.ConvertUtcToTimeZone(DateTime.UtcNow, branchTimezone);
                // Use offset if 2 timezone system doesn't work
                if (useOffset)
                {
                    // The stored offset is taken as hours, with any 'tmz' text removed. For
                    // example, 'tmz8' gives 8 and shifts localNow to UTC plus 8 hours; a null or
                    // blank offset gives 0.
                    string offsetString = branch.Offset.EmptyStringIfNull().Trim().Replace("tmz", "");
                    double offset = offsetString.IsNullOrEmpty() ? 0 : Convert.ToDouble(offsetString);
                    localNow = localNow.AddHours(offset);
                }

                string topic = "";
                // The topic name encodes level, people type and DataID. Branch 12 gives
                // 'occupancy-data-branch-12' for Customer, 'occupancy-data-branch-1-12' for
                // VisitorOnly, and the '-2-' and '-100-' forms for Staff and Car. Any other people
                // type uses the Customer form, and non-Branch levels use 'area' instead of
                // 'branch'.
                switch (manualOccupancyInputVM.peopleType)
                {
                    case PeopleType.Car:
                        topic = manualOccupancyInputVM.DataLevel == DataRetrievalLevel.Branch ? $"occupancy-data-branch-100-{manualOccupancyInputVM.DataID}" : $"occupancy-data-area-100-{manualOccupancyInputVM.DataID}";
                        break;
                    case PeopleType.Staff:
                        topic = manualOccupancyInputVM.DataLevel == DataRetrievalLevel.Branch ? $"occupancy-data-branch-2-{manualOccupancyInputVM.DataID}" : $"occupancy-data-area-2-{manualOccupancyInputVM.DataID}";
                        break;
                    case PeopleType.VisitorOnly:
                        topic = manualOccupancyInputVM.DataLevel == DataRetrievalLevel.Branch ? $"occupancy-data-branch-1-{manualOccupancyInputVM.DataID}" : $"occupancy-data-area-1-{manualOccupancyInputVM.DataID}";
                        break;
                    case PeopleType.Customer:
                    default:
                        topic = manualOccupancyInputVM.DataLevel == DataRetrievalLevel.Branch ? $"occupancy-data-branch-{manualOccupancyInputVM.DataID}" : $"occupancy-data-area-{manualOccupancyInputVM.DataID}";
                        break;
                }

                CameraLiveOccupancyData toAddData = new CameraLiveOccupancyData
                {
                    InValue = manualOccupancyInputVM.Value,
                    OutputTopicName = topic,
                    UploadedUTCDateTime = utcNow.ToDefaultString(),
                    UploadedLocalDateTime = localNow.ToDefaultString(),
                    DataType = "GROUND_TRUTH"
                };

                string addData = JsonConvert.SerializeObject(toAddData);
                // Pulsar input topic
                string pulsarTopic = "tortelio-liveoccupancydata";
                // This response becomes the action's result and also supplies the log row's Status
                // and ErrorMessage.
                response = await Utility.SendByPulsarClient(pulsarTopic, addData);

                //Add data to OccupancyDataManualLogs.
                OccupancyDataManualLogs occupancyDataManualLogs = new OccupancyDataManualLogs
                {
                    BranchId = manualOccupancyInputVM.BranchItBelongsTo,
                    DataId = manualOccupancyInputVM.DataID.ToString(),
                    DataLevel = manualOccupancyInputVM.DataLevel.ToInt(),
                    Value = manualOccupancyInputVM.Value,
                    ModifiedDate = utcNow,
                    Status = response.IsSuccessful,
                    ErrorMessage = response.ExtraInformation == null ? null : Utility.ConvertModelToString(response.ExtraInformation)
                };
                // The log's BranchId is the caller's BranchItBelongsTo, not the branch id resolved
                // above; ErrorMessage is set only when the publish response carries
                // ExtraInformation.
                queryDataService.OccupancyDataManualLogsAddRange(new List<OccupancyDataManualLogs> { occupancyDataManualLogs });
            }
            catch (Exception e)
            {
                response.ErrorMessage = e.GetExceptionDetails();
            }

            return response.ToJsonResult();
        }
    }
}
