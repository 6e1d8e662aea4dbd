/*
 * Holds one branch's floor plan data as a string, under a company, with a deleted flag.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    public partial class SiteFloorplanDetails {
        public long Id { get; set; }
        public long CompanyId { get; set; }
        public long BranchId { get; set; }
        public string FloorplanData { get; set; }
        public bool IsDeleted { get; set; }
    }
}
