/*
 * A report row tied to a camera through FfcameraId, keyed on Id.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    public partial class FfverificationStudyReports {
        public long Id { get; set; }
        public long FfcameraId { get; set; }
    }
}
