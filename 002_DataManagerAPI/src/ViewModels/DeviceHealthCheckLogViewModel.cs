/*
 * One health-check reading for a device serial: a double value, its type, and UTC and local upload
 * times kept as strings.
 */
namespace DataManagerAPI.ViewModels
{
    public class DeviceHealthCheckLogViewModel
    {
        public double HealthCheckInfo { get; set; }
        public string HealthCheckType { get; set; }
        public string Serial { get; set; }
        public string UploadedUTCDateTime { get; set; }
        public string UploadedLocalDateTime { get; set; }
    }
}
