/*
 * Device tracker row linking a company serial to a device serial, keyed by Id.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    public partial class DeviceTrackers {
        public long Id { get; set; }
        public string CompanySerial { get; set; }
        public string Serial { get; set; }
    }
}
