/*
 * Stores one predicted result and trigger type per frame number of a video schedule, keyed by
 * RowId and linked to FfvideoSchedules.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    public partial class VideoScheduleDatas {
        public long RowId { get; set; }
        public long VideoScheduleId { get; set; }
        public long FrameNumber { get; set; }
        public string PredictedResult { get; set; }
        public string TriggerType { get; set; }
    
        public virtual FfvideoSchedules VideoSchedule { get; set; }
    }
}
