/*
 * Health-check snapshot of one counter on a server: its serial and company serial, company and
 * branch identity, camera name, audit stage, the verification tuner, and its allocation,
 * verification and last-heartbeat times.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    using System;
    
    public partial class CounterHealthChecks {
        public long Id { get; set; }
        public string ServerGuid { get; set; }
        public string Serial { get; set; }
        public string CompanySerial { get; set; }
        public string CompanyCode { get; set; }
        public string CompanyName { get; set; }
        public long BranchId { get; set; }
        public string BranchCode { get; set; }
        public string BranchName { get; set; }
        public string CameraName { get; set; }
        public int AuditStage { get; set; }
        public string VerificationTuner { get; set; }
        public Nullable<long> VerificationTunerOdooUserId { get; set; }
        public Nullable<System.DateTime> AllocationDateTime { get; set; }
        public Nullable<System.DateTime> VerificationStartDateTime { get; set; }
        public Nullable<System.DateTime> CounterVerifiedDateTime { get; set; }
        /// <summary>
        /// LastHeartBeat is a long kept beside the DateTime forms below; this class does not
        /// convert between them.
        /// </summary>
        public long LastHeartBeat { get; set; }
        public Nullable<System.DateTime> LastHeartBeatDateTime { get; set; }
        /// <summary>
        /// UtclastHeartBeatDateTime is separate from LastHeartBeatDateTime, and both are nullable,
        /// so each may be set on its own.
        /// </summary>
        public Nullable<System.DateTime> UtclastHeartBeatDateTime { get; set; }
    }
}
