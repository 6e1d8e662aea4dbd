/*
 * Links one branch to one site group, each by its long id.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    public partial class SiteGroupLinks {
        public long Id { get; set; }
        public long BranchId { get; set; }
        public long SiteGroupId { get; set; }
    }
}
