/*
 * Holds a named group for a company, with integer Gateway and RecipientType codes, and owns three
 * collections of recipients, emails and scheduled-notification links.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    using System;
    using System.Collections.Generic;
    
    public partial class UserGroups {
        /// <summary>
        /// Fills each collection with an empty HashSet so callers can Add to it at once without a
        /// null check; a setter can still replace any of them with null later.
        /// </summary>
        public UserGroups() {
            this.NotificationRecipients = new HashSet<NotificationRecipients>();
            this.UserGroupsEmails = new HashSet<UserGroupsEmails>();
            this.UserGroupsScheduledNotifications = new HashSet<UserGroupsScheduledNotifications>();
        }
    
        public long Id { get; set; }
        public string Name { get; set; }
        public long CompanyId { get; set; }
        public System.DateTime DateChanged { get; set; }
        public int Gateway { get; set; }
        public int RecipientType { get; set; }
    
        public virtual ICollection<NotificationRecipients> NotificationRecipients { get; set; }
        public virtual ICollection<UserGroupsEmails> UserGroupsEmails { get; set; }
        public virtual ICollection<UserGroupsScheduledNotifications> UserGroupsScheduledNotifications { get; set; }
    }
}
