/*
 * Gives one configuration user group four separate create, read, update and delete flags for a
 * single UserActionId; each bool defaults to false, so a new row has every flag off.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    public partial class UserGroupSettings {
        public long Id { get; set; }
        public long ConfigurationUserGroupId { get; set; }
        public int UserActionId { get; set; }
        public bool CreateAccess { get; set; }
        public bool ReadAccess { get; set; }
        public bool UpdateAccess { get; set; }
        public bool DeleteAccess { get; set; }
    
        public virtual ConfigurationUserGroups ConfigurationUserGroup { get; set; }
    }
}
