/*
 * Verification details of a device by serial: audit stage and when it changed, qualification and
 * readiness codes, and when tuning ended; every one of these is nullable, so readers must check
 * each.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    using System;

    public partial class DeviceVerificationDetails {
        public long Id { get; set; }
        public string Serial { get; set; }
        public Nullable<int> AuditStage { get; set; }
        public Nullable<DateTime> AuditStageUpdateDateTime { get; set; }
        public Nullable<int> Qualification { get; set; }
        public Nullable<int> Readiness { get; set; }
        public Nullable<DateTime> TuningEndDateTime { get; set; }
    }
}
