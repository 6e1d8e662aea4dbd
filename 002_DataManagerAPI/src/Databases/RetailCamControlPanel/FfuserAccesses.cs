/*
 * Grants a user (UserId) access to one branch (BranchId); User is the navigation for UserId.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    public partial class FfuserAccesses {
        public long Id { get; set; }
        public long UserId { get; set; }
        public long BranchId { get; set; }
    
        public virtual Users User { get; set; }
    }
}
