/*
 * A company's site group, with its value held as a string and a deleted flag.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    public partial class SiteGroups {
        public long Id { get; set; }
        public long CompanyId { get; set; }
        public string SettingValue { get; set; }
        public bool IsDeleted { get; set; }
    }
}
