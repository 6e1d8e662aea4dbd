/*
 * Link row pairing one AreaId with one CameraId, each row identified by its own Id.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    public partial class AreaCameraLinks {
        public long Id { get; set; }
        public long AreaId { get; set; }
        public long CameraId { get; set; }
    }
}
