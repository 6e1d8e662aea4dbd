/*
 * Per-minute occupancy of an area at ValueDateTime, with Occupancy, PreCountOccupancy and
 * PlcountOccupancy kept side by side as integers.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    using System;
    
    public partial class FfareaMinuteOccupancyValues {
        public long Id { get; set; }
        public long AreaId { get; set; }
        public System.DateTime ValueDateTime { get; set; }
        public int Occupancy { get; set; }
        public int PreCountOccupancy { get; set; }
        public int PlcountOccupancy { get; set; }
    }
}
