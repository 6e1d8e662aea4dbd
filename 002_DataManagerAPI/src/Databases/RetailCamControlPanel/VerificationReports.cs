/*
 * Describes one verification report for a camera and serial, with numeric ReportType,
 * ReportDataType and Sbstatus codes and a Guid Key. CameraId and ReportId are plain longs with no
 * navigation properties, so nothing here loads the related rows.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    using System;
    
    public partial class VerificationReports {
        public long Id { get; set; }
        public long CameraId { get; set; }
        public long ReportId { get; set; }
        public string Serial { get; set; }
        public string Filenames { get; set; }
        public string VerifiedBy { get; set; }
        public int ReportType { get; set; }
        public int ReportDataType { get; set; }
        public string ReportFilename { get; set; }
        public int Sbstatus { get; set; }
        public System.Guid Key { get; set; }
        public string AdditionalComment { get; set; }
    }
}
