/*
 * Joins a user group to a scheduled notification; it has no Id of its own, only the two foreign
 * keys and their navigation properties.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    public partial class UserGroupsScheduledNotifications {
        public long UserGroupsId { get; set; }
        public long ScheduledNotificationsId { get; set; }
    
        public virtual ScheduledNotifications ScheduledNotifications { get; set; }
        public virtual UserGroups UserGroups { get; set; }
    }
}
