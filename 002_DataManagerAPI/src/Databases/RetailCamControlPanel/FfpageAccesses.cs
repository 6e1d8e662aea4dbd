/*
 * A numeric Page granted to a user, with a default-access flag; the context ties the User
 * navigation to UserId.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    public partial class FfpageAccesses {
        public long Id { get; set; }
        public long UserId { get; set; }
        public long Page { get; set; }
        public bool DefaultUserAccess { get; set; }
    
        public virtual Users User { get; set; }
    }
}
