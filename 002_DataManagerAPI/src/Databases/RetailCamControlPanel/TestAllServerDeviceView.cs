/*
 * Holds one row of device, company, branch and server details as settable properties with no
 * behaviour or validation. Nearly every value type is wrapped in Nullable, so any of those columns
 * may come back empty, and a reader must test HasValue rather than assume zero or false; the
 * string fields may be null too. Some facts appear twice in different shapes, such as
 * LastHeartBeatDateTime beside the numeric LastHeartBeat and Priority beside SpPriority, and
 * nothing in this class keeps such pairs in step.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    using System;
    using System.Collections.Generic;
    
    public partial class TestAllServerDeviceView {
        /// <summary>
        /// Serial is text, not a number, so leading zeros and letters are kept; comparing it with
        /// string == is ordinal and case-sensitive.
        /// </summary>
        public string Serial { get; set; }
        public string CompanySerial { get; set; }
        public Nullable<int> SpStatus { get; set; }
        public Nullable<long> SpOdooId { get; set; }
        public Nullable<int> SpPriority { get; set; }
        public string SpDeviceSerial { get; set; }
        public string ServerGuid { get; set; }
        public string CompanyName { get; set; }
        public string CompanyCode { get; set; }
        public string BranchCode { get; set; }
        public string BranchName { get; set; }
        public string CameraName { get; set; }
        public string ProductCode { get; set; }
        /// <summary>
        /// Active and the nullable int columns like it can hold any integer as well as null;
        /// nothing here limits them to 0 and 1.
        /// </summary>
        public Nullable<int> Active { get; set; }
        public string Ip { get; set; }
        /// <summary>
        /// Port and ExternalPort are strings, so using them as numbers needs int.Parse or
        /// int.TryParse, and parsing can fail on empty or non-numeric text.
        /// </summary>
        public string Port { get; set; }
        public string ExternalIp { get; set; }
        public string ExternalPort { get; set; }
        /// <summary>
        /// This DateTime and the numeric LastHeartBeat further down are separate fields; neither is
        /// derived from the other here, so setting one leaves the other unchanged.
        /// </summary>
        public Nullable<System.DateTime> LastHeartBeatDateTime { get; set; }
        public string LatestVersion { get; set; }
        public Nullable<bool> IsVerified { get; set; }
        public string Server { get; set; }
        public Nullable<long> CompanyId { get; set; }
        public Nullable<long> BranchId { get; set; }
        /// <summary>
        /// Temperature and MountHeight are nullable doubles, so exact comparison with == is subject
        /// to floating-point rounding.
        /// </summary>
        public Nullable<double> Temperature { get; set; }
        public Nullable<long> CounterStorageSize { get; set; }
        public Nullable<long> CounterMemorySize { get; set; }
        public Nullable<int> RebootCount { get; set; }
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
        public Nullable<System.DateTime> FirstAllocationDateTime { get; set; }
        public Nullable<System.DateTime> LastAllocationDateTime { get; set; }
        public Nullable<int> SlaaccuracyAudit { get; set; }
        public Nullable<long> FfCameraId { get; set; }
        public Nullable<int> AuditSpecialStatus { get; set; }
        public Nullable<int> OpenSupportTicket { get; set; }
        public Nullable<int> OpenRmaticket { get; set; }
        /// <summary>
        /// Dns1, Dns2 and Mtu are kept as text, so no format or range check applies until a caller
        /// parses them.
        /// </summary>
        public string Dns1 { get; set; }
        public string Dns2 { get; set; }
        public string Mtu { get; set; }
    }
}
