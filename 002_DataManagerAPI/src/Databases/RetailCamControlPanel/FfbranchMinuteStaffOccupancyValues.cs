namespace DataManagerAPI.Databases.RetailCamControlPanel {
    using System;
    
    public partial class FfbranchMinuteStaffOccupancyValues {
        public long Id { get; set; }
        public long BranchId { get; set; }
        public System.DateTime ValueDateTime { get; set; }
        /// <summary>
        /// Despite the name a DateTime: the minute query compares it with a DateTime.
        /// </summary>
        public System.DateTime ValueTimestamp { get; set; }
        public int Occupancy { get; set; }
        public int PreCountOccupancy { get; set; }
        public int PlcountOccupancy { get; set; }
    }
}
