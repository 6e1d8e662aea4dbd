/*
 * Pairs a floor plan id with a branch id; the company id may be null.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    using System;
    
    public partial class SiteFloorPlanView {
        public Nullable<long> CompanyId { get; set; }
        public long FloorplanId { get; set; }
        public long BranchId { get; set; }
    }
}
