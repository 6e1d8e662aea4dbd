/*
 * Assigns a device profile to a device serial on a server; DeviceProfileId is a string here.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    public partial class DeviceProfileDetails {
        public long Id { get; set; }
        public string ServerGuid { get; set; }
        public string DeviceSerial { get; set; }
        public string DeviceProfileId { get; set; }
    }
}
