/*
 * Read shape of a branch's current local and UTC time, plus its completed-day and last-hour
 * markers, keyed by BranchId.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    using System;
    
    public partial class BranchCurrentLocalTimeInfo {
        public long BranchId { get; set; }
        public Nullable<System.DateTime> CurrentLocalTime { get; set; }
        public Nullable<System.DateTime> CurrentUtcTime { get; set; }
        public Nullable<System.DateTime> CompletedValueTimestamp { get; set; }
        public int CompletedDay { get; set; }
        public Nullable<System.DateTime> LastHourEndTime { get; set; }
        /// <summary>
        /// EndTime is a string, unlike the DateTime fields above, so it must be parsed before use
        /// as a time.
        /// </summary>
        public string EndTime { get; set; }
    }
}
