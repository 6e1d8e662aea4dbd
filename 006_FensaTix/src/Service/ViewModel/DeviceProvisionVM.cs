/*
 * Groups a device's serials, camera name, pairing code and server address. Firmware is held as a
 * string.
 */
namespace Service.ViewModel
{
    public class DeviceProvisionVM
    {
        public string CompanySerial { get; set; }
        public string Serial { get; set; }
        public string CameraName { get; set; }
        public string PairingCode { get; set; }
        public string ServerAddress { get; set; }
        public string Firmware { get; set; } // in string
    }
}
