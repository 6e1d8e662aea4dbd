/*
 * Holds one system setting as a name and value pair of strings.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    public partial class SystemSettings {
        public long Id { get; set; }
        public string SettingName { get; set; }
        public string SettingValue { get; set; }
    }
}
