/*
 * Names one visitation purpose for a branch, with a GuestCheckIn flag, and owns the roles that
 * link users to it.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    using System.Collections.Generic;
    
    public partial class VirtualReceptionVisitationPurposes {
        /// <summary>
        /// Starts VirtualReceptionRoles empty rather than null, so a new purpose can take roles at
        /// once.
        /// </summary>
        public VirtualReceptionVisitationPurposes() {
            this.VirtualReceptionRoles = new HashSet<VirtualReceptionRoles>();
        }
    
        public long Id { get; set; }
        public long BranchId { get; set; }
        public string VisitationPurpose { get; set; }
        public bool GuestCheckIn { get; set; }
    
        public virtual Ffbranches Branch { get; set; }
        public virtual ICollection<VirtualReceptionRoles> VirtualReceptionRoles { get; set; }
    }
}
