/*
 * Row pairing a company id with a branch id under its own Id.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    public partial class AllServerSiteGroups {
        public long Id { get; set; }
        public long CompanyId { get; set; }
        public long BranchId { get; set; }
    }
}
