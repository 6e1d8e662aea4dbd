/*
 * Plain row record linking an ROI id to an area, a camera, a line number and an in-line flag.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    public partial class Roiview {
        public int RoiId { get; set; }
        public long AreaId { get; set; }
        public long CameraId { get; set; }
        public int LineNumber { get; set; }
        public bool IsInLine { get; set; }
    }
}
