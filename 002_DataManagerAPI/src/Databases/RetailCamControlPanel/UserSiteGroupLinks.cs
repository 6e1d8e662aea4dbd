/*
 * Joins one user to one site group, holding both ids and their Users and SiteGroups navigation
 * properties.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    public partial class UserSiteGroupLinks {
        public long Id { get; set; }
        public long UserId { get; set; }
        public long SiteGroupId { get; set; }
    
        public virtual SiteGroups SiteGroup { get; set; }
        public virtual Users User { get; set; }
    }
}
