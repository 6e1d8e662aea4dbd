/*
 * Log record of device activity with serial, message and enum activity type.
 */
using VelbeMex.Enums;

namespace VelbeMex.ViewModel
{
    public class DeviceActivityVM : LogBaseVM
    {

        public string DeviceSerial { get; set; }

        public string Message { get; set; }

        public DeviceActivityType ActivityType { get; set; }
    }
}
