/*
 * Row shape for one device across servers. It holds the device's identity, company and branch
 * placement, network settings, heartbeat and firmware state, counting-feature settings,
 * support-workflow notes, allocation history and data-issue fields. Apart from CompanyId and
 * BranchId, every property is either a string or Nullable, so any of the others can be absent and
 * readers must handle null. No property is named Id or AllServerDeviceViewId, so EF Core's key
 * convention picks no key for this class.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    using System;
    
    /// <summary>
    /// The device columns of TestAllServerDeviceView, with CompanyId and BranchId not null, plus the
    /// allocation, LED, data-issue and report columns the device export reads.
    /// </summary>
    public partial class AllServerDeviceView {
        public string Serial { get; set; }
        public string CompanySerial { get; set; }
        public Nullable<int> SpStatus { get; set; }
        public Nullable<long> SpOdooId { get; set; }
        public Nullable<int> SpPriority { get; set; }
        public string SpDeviceSerial { get; set; }
        public string ServerGuid { get; set; }
        public long CompanyId { get; set; }
        public string CompanyName { get; set; }
        public string CompanyCode { get; set; }
        public long BranchId { get; set; }
        public string BranchCode { get; set; }
        public string BranchName { get; set; }
        public string Alias { get; set; }
        public string CameraName { get; set; }
        public string ProductCode { get; set; }
        /// <summary>
        /// Active is a Nullable&lt;int&gt;, not a bool, as are IsOnline, WarrantyExpired and
        /// IsLatestFirmwareVersion. IsVerified, IsStaticIp and IsDisabled are bools, so compare
        /// each flag by its own type.
        /// </summary>
        public Nullable<int> Active { get; set; }
        public string Ip { get; set; }
        /// <summary>
        /// Port and ExternalPort are strings, like Ip; parse them before any numeric use.
        /// </summary>
        public string Port { get; set; }
        public string ExternalIp { get; set; }
        public string ExternalPort { get; set; }
        /// <summary>
        /// LastHeartBeat further down is a long, not a DateTime, so keep the two heartbeat columns
        /// apart when reading.
        /// </summary>
        public Nullable<System.DateTime> LastHeartBeatDateTime { get; set; }
        public string LatestVersion { get; set; }
        public Nullable<bool> IsVerified { get; set; }
        public string Server { get; set; }
        public Nullable<double> Temperature { get; set; }
        public Nullable<long> CounterStorageSize { get; set; }
        public Nullable<long> CounterMemorySize { get; set; }
        public Nullable<int> RebootCount { get; set; }
        /// <summary>
        /// Each counting-feature column is a Nullable&lt;int&gt;, so null is distinct from zero
        /// here.
        /// </summary>
        public Nullable<int> MainEntrance { get; set; }
        public Nullable<int> Entrance { get; set; }
        public Nullable<int> Queue { get; set; }
        public Nullable<int> QueuePickup { get; set; }
        public Nullable<int> Heatmap { get; set; }
        public Nullable<int> AreaCounting { get; set; }
        public Nullable<int> Seat { get; set; }
        public Nullable<int> SpaceOccupancy { get; set; }
        public Nullable<int> WifiCounting { get; set; }
        public Nullable<bool> CameraNotDetected { get; set; }
        public Nullable<bool> RaspicamNotRunning { get; set; }
        public Nullable<double> MountHeight { get; set; }
        public Nullable<long> AssigneeId { get; set; }
        public string CounterParamStatus { get; set; }
        public string Assignee { get; set; }
        public Nullable<int> FloorSpaceDetection { get; set; }
        public Nullable<System.DateTime> FollowUpDateTime { get; set; }
        public Nullable<int> HumanDetectCount { get; set; }
        public Nullable<int> ObjectDetection { get; set; }
        public string InternalNote { get; set; }
        public string NotesForCustomer { get; set; }
        public Nullable<int> Priority { get; set; }
        public Nullable<bool> IsStaticIp { get; set; }
        public Nullable<bool> AutoUpdate { get; set; }
        public string CameraDegree { get; set; }
        public Nullable<System.DateTime> ReverificationApprovalDate { get; set; }
        public Nullable<int> ReverificationCount { get; set; }
        public string VerificationTry { get; set; }
        public Nullable<System.DateTime> TunedDate { get; set; }
        public Nullable<int> WarrantyExpired { get; set; }
        public Nullable<System.DateTime> WarrantyExpirationDate { get; set; }
        /// <summary>
        /// Several profile ids may share this single string rather than a collection, so callers
        /// split it themselves.
        /// </summary>
        public string DeviceProfileIds { get; set; }
        public Nullable<int> IsOnline { get; set; }
        public Nullable<int> AccuracyAuditStage { get; set; }
        public string CounterCameraType { get; set; }
        public string CameraFirmwareVersion { get; set; }
        public string PendingIssues { get; set; }
        public string PendingAction { get; set; }
        public string HealthCheckNotesForCustomer { get; set; }
        public string PatchVersion { get; set; }
        public Nullable<long> LastHeartBeat { get; set; }
        public Nullable<int> IsLatestFirmwareVersion { get; set; }
        /// <summary>
        /// These allocation columns are all nullable, unlike BranchId, so a device row can lack
        /// first or last allocation data.
        /// </summary>
        public Nullable<System.DateTime> FirstAllocationDateTime { get; set; }
        public Nullable<System.DateTime> LastAllocationDateTime { get; set; }
        public Nullable<long> FirstAllocateBranchId { get; set; }
        public string FirstAllocateBranchCode { get; set; }
        public string FirstAllocateBranchName { get; set; }
        public Nullable<int> SlaaccuracyAudit { get; set; }
        public Nullable<long> FfCameraId { get; set; }
        public Nullable<int> AuditSpecialStatus { get; set; }
        public Nullable<int> OpenSupportTicket { get; set; }
        public Nullable<int> OpenRmaticket { get; set; }
        public Nullable<bool> IsDisabled { get; set; }
        public Nullable<int> CounterLed { get; set; }
        public string AutomatedCounterLedreply { get; set; }
        public string FfcdataIssueCategory { get; set; }
        /// <summary>
        /// Both comment timestamps are plain longs, not DateTimes, unlike FollowUpDateTime and
        /// TunedDate.
        /// </summary>
        public Nullable<long> FfcdataIssueCommentTimestamp { get; set; }
        public Nullable<long> CustomerDataIssueCommentTimestamp { get; set; }
        public string CustomerDataIssueCategory { get; set; }
        public string ReportSendStatus { get; set; }
        public string Dns1 { get; set; }
        public string Dns2 { get; set; }
        public string Mtu { get; set; }
    }
}
