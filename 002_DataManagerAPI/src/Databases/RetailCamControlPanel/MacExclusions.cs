/*
 * A branch-level exclusion row (BranchId), keyed on Id by EF Core convention.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    public partial class MacExclusions {
        public long Id { get; set; }
        public long BranchId { get; set; }
    }
}
