/*
 * Log record of a device action, keyed by device serial.
 */
namespace VelbeMex.ViewModel
{
    public class DeviceActionVM : LogBaseVM
    {
        public string DeviceSerial { get; set; }
    }
}
