/*
 * Holds one branch row as a flat set of properties with no behaviour of its own. The first group
 * uses non-nullable types, so a value that was never set reads as 0, false or DateTime.MinValue
 * rather than null. The second group is nullable, so null can mark a count or text that was not
 * filled in, as distinct from a real zero. It carries more fields than AllServerBranchViewIndexed:
 * OccupancyQualityScore, CountingAggregationStatus, ServerStatus, and the FeText, PendingIssue,
 * PendingAction and NotesForCustomer texts.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json;
using static Newtonsoft.Json.JsonConvert;

using DataManagerAPI.Helpers;
using DataManagerAPI.Service;
using DataManagerAPI.Databases;

namespace DataManagerAPI.Databases.RetailCamControlPanel
{
    public class AllServerBranchView
    {
        // in database view
        public string ServerGuid { get; set; }
        public long BranchId { get; set; }
        public string BranchCode { get; set; }
        public long CompanyId { get; set; }
        public string BranchName { get; set; }
        public string CompanyName { get; set; }
        public string CountryAbbr { get; set; }
        public string KeyCode { get; set; }
        public string OperatingHour { get; set; }
        public string Country { get; set; }
        public string Timezone { get; set; }
        public int DownloadSpeed { get; set; }
        public int UploadSpeed { get; set; }
        public string VideoUploadStartTime { get; set; }
        public string VideoUploadEndTime { get; set; }
        public int MinDwellThreshold { get; set; }
        public int MaxDwellThreshold { get; set; }
        public string SiteGroup { get; set; }
        /// <summary>
        /// SiteProfileIds and SiteGroup each hold their value as one string, so any splitting into
        /// separate entries is left to whoever reads them.
        /// </summary>
        public string SiteProfileIds { get; set; }
        public int InOutDataAggregation { get; set; }
        public int WifiDataAggregation { get; set; }
        public double InOutDiscrepancy { get; set; }
        public int StepChangeCount { get; set; }
        public int SpaceOccupancyFoldCount { get; set; }
        public int SpikeCount { get; set; }
        public int LowTraffic { get; set; }
        public bool SiteIsVerified { get; set; }
        /// <summary>
        /// SiteVerifiedDate is a non-nullable DateTime, so a branch that is not verified still
        /// carries a date, which is DateTime.MinValue if never set.
        /// </summary>
        public DateTime SiteVerifiedDate { get; set; }
        public DateTime UpdatedDateTime { get; set; }
        public double OccupancyQualityScore { get; set; }
        public int CountingAggregationStatus { get; set; }
        public int ServerStatus { get; set; }

        //Those values require calculation
        public long? FeId { get; set; }
        public string FeText { get; set; }
        public string PendingIssue { get; set; }
        public string PendingAction { get; set; }
        public string NotesForCustomer { get; set; }
        public int? MainEntranceCount { get; set; }
        public int? EntranceCount { get; set; }
        public int? QueueCount { get; set; }
        public int? QueuePickupCount { get; set; }
        public int? HeatmapCount { get; set; }
        public int? AreaCountingCount { get; set; }
        public int? SeatCount { get; set; }
        public int? SpaceOccupancyCount { get; set; }
        public int? WifiCountingCount { get; set; }
        public int? OfflineDeviceCount { get; set; }
        public int? LowStorageDeviceCount { get; set; }
        public int? LowMemoryDeviceCount { get; set; }
        public int? FrequentRebootDeviceCount { get; set; }
        public int? HighTemperatureDeviceCount { get; set; }
        public int? CameraIsNotDetectedDeviceCount { get; set; }
        public int? RaspicamNotRunningDeviceCount { get; set; }
        public int? DeviceTunedCount { get; set; }
        public int? DeviceTotal { get; set; }
        /// <summary>
        /// The percentage is stored as its own value next to DeviceTunedCount and DeviceTotal; this
        /// class does not derive it from them.
        /// </summary>
        public double? DeviceTunedPercentage { get; set; }
        /// <summary>
        /// The ticket fields are nullable int counts here, whereas AllServerBranches holds its
        /// ticket fields as bool flags.
        /// </summary>
        public int? OpenSupportTicket { get; set; }
        public int? OpenRmaticket { get; set; }
    }
}
