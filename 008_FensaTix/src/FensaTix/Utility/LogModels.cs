/*
 * Payload classes for log records, which LoggingModule serializes to JSON and posts. Every class
 * derives from LogBase, which holds the shared local time, details text, updater id and action.
 * LogBase also holds a UTC stamp that is fixed when the object is constructed. Each subclass adds
 * the fields for its own kind of record.
 */
using LoggingManagers.Helper;
using System;

namespace FensaTix.Utility
{
    /// <summary>
    /// Carries only the members inherited from LogBase.
    /// </summary>
    public class SupportPortalActivityLog : LogBase
    {

    }
    public class UserActivityLog : LogBase
    {
        public Guid Id { get; set; }
        public String Version { get; set; }
        public Guid ServerGuid { get; set; }
        /// <summary>
        /// Mirrors the field of the same name on DeviceActivityLog and ComponentActivityLog.
        /// </summary>
        public UpdatedByUserSource UpdatedByUserSource { get; set; }
    }
    public class MessageLog : LogBase
    {
        public String MessageId { get; set; }
        public Int32 MessageType { get; set; }
        public String MessageObject { get; set; }
        public DateTime SendDateTime { get; set; }
        public Int32 Status { get; set; }
    }
    public class DeviceProductionLog : LogBase
    {
        public string CompanySerial { get; set; }
        public string Grade { get; set; }
    }
    public class ExceptionLog : LogBase
    {
        public string Method { get; set; }
        public string ExceptionType { get; set; }
        public UpdatedByUserSource Source { get; set; }
    }
    public class SageJobStatusLog : LogBase
    {
        public string SageJobId { get; set; }
        public string JobStatus { get; set; }
    }
    public class SageActivityLog : LogBase
    {
        public string SageJobId { get; set; }
        public string Country { get; set; }
    }
    /// <summary>
    /// Base for all record types here; every record serializes these members together with its own.
    /// </summary>
    public class LogBase
    {
        public DateTime UploadedLocalDateTime { get; set; }
        public string ActionDetails { get; set; }
        public long UpdatedBy { get; set; }
        public LoggingManagers.Helper.Action Action { get; set; }
        /// <summary>
        /// A public field, not a property, so Json.NET still writes it. It holds Unix seconds taken
        /// when the object is created, not when it is sent, and cannot be set afterwards.
        /// </summary>
        public readonly long UploadedUTCDateTimeStamp = Utilities.ConvertToTimestamp(DateTime.UtcNow);
    }
    public class DeviceActivityLog : LogBase
    {
        public string ChipsetSerial { get; set; }
        public string CompanySerial { get; set; }
        public String Version { get; set; }
        public Guid ServerGuid { get; set; }
        public long CompanyId { get; set; }
        public long BranchId { get; set; }
        public UpdatedByUserSource UpdatedByUserSource { get; set; }
    }
    public class ComponentActivityLog : LogBase
    {
        public string DeviceSerial { get; set; }
        public string Location { get; set; }
        public string Grade { get; set; }
        public string ComponentSerial { get; set; }
        public string ComponentType { get; set; }
        public string FootFallToolsVersion { get; set; }
        public string TestAppVersion { get; set; }
        public UpdatedByUserSource UpdatedByUserSource { get; set; }
    }
}
