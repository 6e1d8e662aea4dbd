/*
 * Keyless view of branch ids and names; its rows are read-only and never tracked.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    public partial class OperatingSiteView {
        public long BranchId { get; set; }
        public string BranchName { get; set; }
    }
}
