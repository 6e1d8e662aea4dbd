/*
 * A camera of a branch with its serials, company code, name and firmware version, a scaling
 * factor, the last heartbeat stored as a long, and flags that disable the camera, its Wi-Fi or
 * Wi-Fi module or hide its SSID.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    public partial class Ffcameras {
        public long Id { get; set; }
        public long BranchId { get; set; }
        public string Serial { get; set; }
        public string CompanySerial { get; set; }
        public string CompanyCode { get; set; }
        public string CameraName { get; set; }
        public string CameraFirmwareVersion { get; set; }
        public double CameraScalingFactor { get; set; }
        public long LastHeartBeat { get; set; }
        public bool IsDisabled { get; set; }
        public bool IsWifiDisabled { get; set; }
        public bool IsWifiModuleDisabled { get; set; }
        public bool IsSsidvisible { get; set; }
    }
}
