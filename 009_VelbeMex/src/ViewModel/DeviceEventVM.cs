/*
 * Device event log record; CreatedUtcDateTime and Detail hide the inherited members, so code using
 * a LogBaseVM reference reads different properties.
 */
using VelbeMex.Enums;
using System;

namespace VelbeMex.ViewModel
{
    public class DeviceEventVM : LogBaseVM
    {
        public string DeviceSerial { get; set; }
        public DateTime CreatedUtcDateTime { get; set; }
        public DeviceEventType EventType { get; set; }
        public string Detail { get; set; }
        public string Message { get; set; }
    }
}
