/*
 * A corridor row of a branch (BranchId), keyed on Id by convention.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    public partial class Ffcorridors {
        public long Id { get; set; }
        public long BranchId { get; set; }
    }
}
