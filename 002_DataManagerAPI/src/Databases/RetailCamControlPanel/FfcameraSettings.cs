/*
 * Settings row of a camera, keyed on CameraId, which is never generated.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    public partial class FfcameraSettings {
        public long CameraId { get; set; }
        public string CameraDegree { get; set; }
    }
}
