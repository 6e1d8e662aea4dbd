/*
 * A camera line setting row tied to one camera by CameraId.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    public partial class CameraLineSettings {
        public long Id { get; set; }
        public long CameraId { get; set; }
    }
}
