/*
 * Holds counts of true and false positives and negatives with an Accuracy value for one camera and
 * schedule; nothing here computes Accuracy from the four counts, so the values can disagree.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    public partial class VideoSchedules {
        public long RowId { get; set; }
        public long VideoScheduleId { get; set; }
        public double Accuracy { get; set; }
        public int CameraId { get; set; }
        public int CountingType { get; set; }
        public int FalseNegative { get; set; }
        public int FalsePositive { get; set; }
        public int TrueNegative { get; set; }
        public int TruePositive { get; set; }
        public int PersonTypeId { get; set; }
    
        public virtual FfvideoSchedules VideoSchedule { get; set; }
    }
}
