/*
 * Log text of a training run, keyed on RowId, for an object named by Type and TypeId, with the
 * precount type, training status and creation time.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    using System;
    
    public partial class PrecountTrainLogs {
        public long RowId { get; set; }
        public int Type { get; set; }
        public long TypeId { get; set; }
        public int PrecountType { get; set; }
        public int PrecountTrainingStatus { get; set; }
        public string Log { get; set; }
        public System.DateTime CreateDateTime { get; set; }
    }
}
