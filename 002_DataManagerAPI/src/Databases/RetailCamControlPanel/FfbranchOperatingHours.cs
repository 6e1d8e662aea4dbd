/*
 * An opening-hours row for a BranchId, AreaId and Day: open from StartTime to EndTime, or closed
 * when IsDayOff; keyed on Id by convention.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    using System;
    
    public partial class FfbranchOperatingHours {
        public long Id { get; set; }
        public long BranchId { get; set; }
        public long AreaId { get; set; }
        public int Day { get; set; }
        public System.DateTime StartTime { get; set; }
        public System.DateTime EndTime { get; set; }
        public bool IsDayOff { get; set; }
    }
}
