/*
 * Holds one branch record of server, location, device health and data quality fields as plain
 * properties with no behaviour. Every numeric, bool and date property is a non-nullable value
 * type, so an unset value reads as 0, false or DateTime.MinValue and cannot be told apart from a
 * real one. Several fields have different names or types from those in AllServerBranchView, so
 * code that copies between the two must match them by hand.
 */
using System;
using Microsoft.EntityFrameworkCore;

using DataManagerAPI.Helpers;
using DataManagerAPI.Service;
using DataManagerAPI.Databases;


namespace DataManagerAPI.Databases.RetailCamControlPanel
{
    public class AllServerBranches
    {
        public long Id { get; set; }
        public string CompanyName { get; set; }
        public string CompanyCode { get; set; }
        public string ServerAddress { get; set; }
        public string ServerName { get; set; }
        public int ServerStatus { get; set; }
        public string BranchName { get; set; }
        public string BranchCode { get; set; }
        public string OperatingHour { get; set; }
        public string Region { get; set; }
        public string Country { get; set; }
        public string Timezone { get; set; }
        /// <summary>
        /// Offset is a string kept beside Timezone, so it has to be parsed before any arithmetic.
        /// </summary>
        public string Offset { get; set; }
        /// <summary>
        /// Latitude and Longitude read as 0 when unset, which is itself a valid coordinate.
        /// </summary>
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public bool IsStaticIp { get; set; }
        public bool IsItsettingConfigured { get; set; }
        public string KeyCode { get; set; }
        public long BranchId { get; set; }
        public string ServerGuid { get; set; }
        public int EstimatedCounters { get; set; }
        public string InstalledCounterSerial { get; set; }
        public int InstalledCounterCount { get; set; }
        public string ItsettingIp { get; set; }
        public string InstalledCounterIp { get; set; }
        public string InstalledCounterExternalIp { get; set; }
        public string VideoUploadStartTime { get; set; }
        public string VideoUploadEndTime { get; set; }
        public long CompanyId { get; set; }
        public int TrialStatus { get; set; }
        public int DownloadSpeed { get; set; }
        public int UploadSpeed { get; set; }
        public int MinDwellThreshold { get; set; }
        public int MaxDwellThreshold { get; set; }
        public int OfflineDeviceCount { get; set; }
        /// <summary>
        /// Device counts here are plain ints with plural names such as LowStorageDevicesCount,
        /// while the view classes use nullable ints named like LowStorageDeviceCount.
        /// OfflineDeviceCount is the only device count whose name is the same in both.
        /// </summary>
        public int LowStorageDevicesCount { get; set; }
        public int LowMemoryDevicesCount { get; set; }
        public int FrequentRebootDevicesCount { get; set; }
        public int HighTemperatureDevicesCount { get; set; }
        public int CameraIsNotDetectedDevicesCount { get; set; }
        public int RaspicamNotRunningDevicesCount { get; set; }
        public double DeviceTunedPercentage { get; set; }
        public int DeviceTunedCount { get; set; }
        /// <summary>
        /// The view classes use the name DeviceTotal, as a nullable int, rather than
        /// DeviceTotalCount.
        /// </summary>
        public int DeviceTotalCount { get; set; }
        public int InOutDataAggregation { get; set; }
        public int WifiDataAggregation { get; set; }
        public double InOutDiscrepancy { get; set; }
        public int StepChangeCount { get; set; }
        public int SpaceOccupancyFoldCount { get; set; }
        public int SpikeCount { get; set; }
        public int LowTraffic { get; set; }
        /// <summary>
        /// The ticket fields are bool flags here, while the view classes hold their ticket fields
        /// as nullable int counts.
        /// </summary>
        public bool OpenRmaticket { get; set; }
        public bool OpenSupportTicket { get; set; }
        public bool SiteIsVerified { get; set; }
        public DateTime SiteVerifiedDate { get; set; }
        /// <summary>
        /// Names differ from the view classes here: where those have SiteProfileIds, SiteGroup and
        /// a nullable FeId, this class has SiteProfileKeys, SiteGroupIds and a non-nullable
        /// SiteFinancialEntityId.
        /// </summary>
        public string SiteProfileKeys { get; set; }
        public string CountingUsage { get; set; }
        public string SiteGroupIds { get; set; }
        public long SiteFinancialEntityId { get; set; }
        public DateTime UpdatedDateTime { get; set; }
        public string CountryAbbr { get; set; }
        public double OccupancyQualityScore { get; set; }
        public int CountingAggregationStatus { get; set; }
    }
}
