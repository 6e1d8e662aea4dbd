/*
 * Holds one email address in a user group with its own RecipientType and Gateway codes; UserId,
 * Granularity and DataId are nullable, so a row can exist with no user linked.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    using System;
    
    public partial class UserGroupsEmails {
        public long Id { get; set; }
        public long UserGroupId { get; set; }
        public string Email { get; set; }
        public int RecipientType { get; set; }
        public int Gateway { get; set; }
        public Nullable<long> UserId { get; set; }
        public Nullable<int> Granularity { get; set; }
        public Nullable<long> DataId { get; set; }
    
        public virtual Users User { get; set; }
        public virtual UserGroups UserGroup { get; set; }
    }
}
