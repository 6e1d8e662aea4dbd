/*
 * Places a device on a floor plan, carrying both a DeviceId string and the device serial.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    public partial class DevicePlots {
        public long Id { get; set; }
        public long FloorplanId { get; set; }
        public string DeviceId { get; set; }
        public string DeviceSerial { get; set; }
    }
}
