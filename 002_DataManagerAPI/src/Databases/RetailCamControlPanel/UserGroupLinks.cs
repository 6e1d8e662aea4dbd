/*
 * Joins one user to one configuration user group, carrying both ids and the matching Users and
 * ConfigurationUserGroups navigation properties.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    public partial class UserGroupLinks {
        public long Id { get; set; }
        public long UserId { get; set; }
        public long ConfigurationUserGroupId { get; set; }
    
        public virtual ConfigurationUserGroups ConfigurationUserGroup { get; set; }
        public virtual Users User { get; set; }
    }
}
