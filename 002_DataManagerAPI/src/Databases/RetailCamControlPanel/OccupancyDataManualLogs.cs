/*
 * Logs a manual occupancy value written for a branch: the data id and level, the value, a success
 * flag with error text and the time of change.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    using System;
    
    public partial class OccupancyDataManualLogs {
        public long Id { get; set; }
        public long BranchId { get; set; }
        public string DataId { get; set; }
        public int DataLevel { get; set; }
        public int Value { get; set; }
        public bool Status { get; set; }
        public string ErrorMessage { get; set; }
        public System.DateTime ModifiedDate { get; set; }
    }
}
