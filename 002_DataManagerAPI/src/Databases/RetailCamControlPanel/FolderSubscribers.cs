/*
 * A subscriber row for a user; the context ties the User navigation to UserId.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    public partial class FolderSubscribers {
        public long Id { get; set; }
        public long UserId { get; set; }
    
        public virtual Users User { get; set; }
    }
}
