/*
 * Links a branch to a workspace period; WorkspacePeriodId holds the key behind the WorkspacePeriod
 * navigation property.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    public partial class BranchWorkspaceDetails {
        public long Id { get; set; }
        public long WorkspacePeriodId { get; set; }
        public long BranchId { get; set; }
    
        public virtual WorkspacePeriods WorkspacePeriod { get; set; }
    }
}
