/*
 * Flat read shape with one row per area-camera link, carrying the company, branch, area and camera
 * ids, the company code, the area type and the camera's serial and name.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    using System;
    
    public partial class AreaCameraLinkageView {
        public long CompanyId { get; set; }
        public string CompanyCode { get; set; }
        public long BranchId { get; set; }
        public long AreaId { get; set; }
        public int AreaType { get; set; }
        public long CameraId { get; set; }
        public string CameraSerial { get; set; }
        public string CameraName { get; set; }
        /// <summary>
        /// RoiId is the only nullable column here, so readers must handle rows that have no RoiId.
        /// </summary>
        public Nullable<int> RoiId { get; set; }
    }
}
