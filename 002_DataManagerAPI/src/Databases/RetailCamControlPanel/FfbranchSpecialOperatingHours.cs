/*
 * Opening hours of a branch on one Date: StartTime, EndTime, an IsDayOff flag and a free-text
 * Comment; EF Core keys it on Id by convention.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    using System;
    
    public partial class FfbranchSpecialOperatingHours {
        public long Id { get; set; }
        public long BranchId { get; set; }
        public System.DateTime Date { get; set; }
        public System.DateTime StartTime { get; set; }
        public System.DateTime EndTime { get; set; }
        public bool IsDayOff { get; set; }
        public string Comment { get; set; }
    }
}
