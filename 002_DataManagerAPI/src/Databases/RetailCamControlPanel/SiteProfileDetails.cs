/*
 * Ties a profile detail row, by its own id, to one branch.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    public partial class SiteProfileDetails {
        public long Id { get; set; }
        public long BranchId { get; set; }
    }
}
