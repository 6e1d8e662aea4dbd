/*
 * A configuration user group row owned by one company through CompanyId.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    public partial class ConfigurationUserGroups {
        public long Id { get; set; }
        public long CompanyId { get; set; }
    }
}
