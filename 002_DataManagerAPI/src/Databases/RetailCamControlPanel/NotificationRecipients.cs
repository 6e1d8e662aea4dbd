/*
 * Names a user group as a notification recipient; UserGroup follows the required UserGroupId.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    public partial class NotificationRecipients {
        public long Id { get; set; }
        public long UserGroupId { get; set; }
    
        public virtual UserGroups UserGroup { get; set; }
    }
}
