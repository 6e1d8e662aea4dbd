/*
 * Defines one company's workspace period by start and end times and owns the branch workspace
 * details that belong to it; nothing here checks that the end comes after the start.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    using System;
    using System.Collections.Generic;
    
    public partial class WorkspacePeriods {
        /// <summary>
        /// Starts the detail collection empty, so items can be added to a new period at once.
        /// </summary>
        public WorkspacePeriods() {
            this.BranchWorkspaceDetails = new HashSet<BranchWorkspaceDetails>();
        }
    
        public long Id { get; set; }
        public System.DateTime WorkspaceStartDateTime { get; set; }
        public System.DateTime WorkspaceEndDateTime { get; set; }
        public long CompanyId { get; set; }
    
        public virtual Companies Company { get; set; }
        public virtual ICollection<BranchWorkspaceDetails> BranchWorkspaceDetails { get; set; }
    }
}
