/*
 * Gathers the company, branch, reseller, audit, tuning and parameter-upload details for one camera
 * into one plain holder with no logic. Ids are nullable longs and flags are nullable ints.
 */
using FensaTix.TORTELIOEnum;

namespace FensaTix.v3.Domain.Objects
{
    public class VerificationWorkspaceModel
    {
        public string ServerGuid { get; set; }
        public long? CompanyId { get; set; }
        public string CompanyCode { get; set; }
        public string CompanyName { get; set; }
        public long? BranchId { get; set; }
        public string BranchCode { get; set; }
        public string BranchName { get; set; }
        public string ChipsetCode { get; set; }
        public string CompanySerial { get; set; }
        public string CameraName { get; set; }
        public string Patch { get; set; }
        public int? IsCounterDisabled { get; set; }
        public long? ResellerId { get; set; }
        public string ResellerName { get; set; }
        public string ResellerLevelSupport { get; set; }
        public int? IsTrial { get; set; }
        /// <summary>
        /// Hours, times and dates here are kept as strings, so this model does no parsing or
        /// time-zone conversion.
        /// </summary>
        public string SiteOperatingHour { get; set; }
        public string CurrentLocalTime { get; set; }
        public int? IsOnline { get; set; }
        public int? ActiveAndEntranceDevices { get; set; }
        /// <summary>
        /// Stages, tuners and upload statuses each arrive as an id and name pair, and nothing ties
        /// each name to its id.
        /// </summary>
        public int? AuditStageId { get; set; }
        public string AuditStageName { get; set; }
        public long? TunerId { get; set; }
        public string TunerName { get; set; }
        public string ParamLastUploadedDateTime { get; set; }
        public int? ParamUploadedStatusId { get; set; }
        public string ParamUploadedStatusName { get; set; }
        /// <summary>
        /// TuningCount and CertifiedCount are the only plain ints, so they read 0 when unset rather
        /// than null.
        /// </summary>
        public int TuningCount { get; set; }
        public int CertifiedCount { get; set; }
        public string ETA { get; set; }
    }
}
