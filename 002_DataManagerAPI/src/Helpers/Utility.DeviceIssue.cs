using DataManagerAPI.Databases.RetailCamControlPanel;
using DataManagerAPI.EnumItem;

namespace DataManagerAPI.Helpers
{
    public static partial class Utility
    {
        /// <summary>
        /// The issue type (DeviceIssueType) of a device against the given thresholds: the first condition it meets, in
        /// the order storage at or below, reboots at or above, Raspicam not running, camera not detected, memory at or
        /// below, temperature at or above; 0 when it meets none.
        /// </summary>
        public static int ProcessDeviceIssueToIssueType(AllServerDeviceView device, double? storageThreshold, double? rebootCountThreshold, double? memoryThreshold, double? temperatureThreshold)
        {
            if (device.CounterStorageSize <= storageThreshold) return (int)DeviceIssueType.LowStorage;
            if (device.RebootCount >= rebootCountThreshold) return (int)DeviceIssueType.FrequentReboot;
            if (device.RaspicamNotRunning == true) return (int)DeviceIssueType.RaspicamNotRunning;
            if (device.CameraNotDetected == true) return (int)DeviceIssueType.CameraNotDetected;
            if (device.CounterMemorySize <= memoryThreshold) return (int)DeviceIssueType.LowMemory;
            if (device.Temperature >= temperatureThreshold) return (int)DeviceIssueType.HighTemperature;
            return (int)DeviceIssueType.None;
        }
    }
}
