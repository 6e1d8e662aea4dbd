/*
 * Holds a capacity and two live threshold counts for the record chosen by Type and TypeId, with
 * created and updated times stored as longs rather than DateTime.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    using System;
    
    public partial class VisitorCapacities {
        public long Id { get; set; }
        public long TypeId { get; set; }
        public int Type { get; set; }
        public int Capacity { get; set; }
        public int LiveThreshold1 { get; set; }
        public int LiveThreshold2 { get; set; }
        public long CreatedTimestamp { get; set; }
        public long UpdatedTimestamp { get; set; }
    }
}
