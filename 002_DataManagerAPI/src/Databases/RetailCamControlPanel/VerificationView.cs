/*
 * Holds one row of audit-stage, allocation and reverification details for a serial and metric
 * code. Most fields are non-nullable, so an unset DateTime reads DateTime.MinValue, while the
 * stage update time and SladateDiff may be null.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    using System;
    
    public partial class VerificationView {
        public string VrMetricCode { get; set; }
        public int Auditstage { get; set; }
        public string Serial { get; set; }
        public System.DateTime Allocationdatetime { get; set; }
        public System.DateTime Reverifydatetime { get; set; }
        public string VerificationTuner { get; set; }
        public long VerificationTunerOdooUserId { get; set; }
        public long ReverifyStartTimestamp { get; set; }
        public int ReverificationFrequency { get; set; }
        public string CompanyName { get; set; }
        public Nullable<System.DateTime> DeviceAccuracyAuditStageUpdateDateTime { get; set; }
        public Nullable<int> SladateDiff { get; set; }
        public string Slagroup { get; set; }
    }
}
