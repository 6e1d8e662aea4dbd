/*
 * Flat read shape with one row per camera, carrying its company, branch and optional area ids,
 * codes and names, plus the camera's serial and company serial.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    using System;
    
    public partial class CompanySiteAreaDeviceView {
        public long CompanyId { get; set; }
        public string CompanyCode { get; set; }
        public string CompanyName { get; set; }
        /// <summary>
        /// Singular and plural name columns both exist for company, branch and area; keep both when
        /// mapping rows.
        /// </summary>
        public string CompanyNames { get; set; }
        public long BranchId { get; set; }
        public string BranchCode { get; set; }
        public string BranchName { get; set; }
        public string BranchNames { get; set; }
        /// <summary>
        /// AreaId and IsAreaExist are nullable, so a camera row may carry no area.
        /// </summary>
        public Nullable<long> AreaId { get; set; }
        public string AreaName { get; set; }
        public string AreaNames { get; set; }
        public Nullable<bool> IsAreaExist { get; set; }
        public long CameraId { get; set; }
        public string CameraName { get; set; }
        public string Serial { get; set; }
        public string CompanySerial { get; set; }
    }
}
