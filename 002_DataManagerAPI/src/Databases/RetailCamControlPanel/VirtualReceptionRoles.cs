/*
 * Joins one user to one visitation purpose, holding both ids and the Users and
 * VirtualReceptionVisitationPurposes navigation properties.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    public partial class VirtualReceptionRoles {
        public long Id { get; set; }
        public long UserId { get; set; }
        public long VisitationPurposeId { get; set; }
    
        public virtual Users User { get; set; }
        public virtual VirtualReceptionVisitationPurposes VisitationPurpose { get; set; }
    }
}
