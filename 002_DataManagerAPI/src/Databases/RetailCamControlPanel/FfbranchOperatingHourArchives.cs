/*
 * Holds a branch's Day, StartTime, EndTime and IsDayOff like FfbranchOperatingHours, but without
 * AreaId and with a CreatedDateTime; EF Core keys it on Id by convention.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    using System;
    
    public partial class FfbranchOperatingHourArchives {
        public long Id { get; set; }
        public long BranchId { get; set; }
        public int Day { get; set; }
        public System.DateTime StartTime { get; set; }
        public System.DateTime EndTime { get; set; }
        public bool IsDayOff { get; set; }
        public System.DateTime CreatedDateTime { get; set; }
    }
}
