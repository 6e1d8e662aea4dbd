/*
 * Per-minute car occupancy of a branch at ValueDateTime, with a single Occupancy count.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    using System;
    
    public partial class FfbranchMinuteCarOccupancyValues {
        public long Id { get; set; }
        public long BranchId { get; set; }
        public System.DateTime ValueDateTime { get; set; }
        public int Occupancy { get; set; }
    }
}
