/*
 * Row tying an area to a camera line through AreaId and CameraLineId, keyed by Id.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    public partial class AreaConfigurationSettings {
        public long Id { get; set; }
        public long AreaId { get; set; }
        public long CameraLineId { get; set; }
    }
}
