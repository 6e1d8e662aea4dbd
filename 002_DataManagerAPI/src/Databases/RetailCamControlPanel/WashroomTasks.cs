namespace DataManagerAPI.Databases.RetailCamControlPanel {
    using System;

    /// <summary>
    /// A cleaning task of a washroom area for one metric; Status is a WashroomTaskStatus, and IsClosed is set when the
    /// area's cleaning is completed.
    /// </summary>
    public partial class WashroomTasks {
        public long Id { get; set; }
        public long AreaId { get; set; }
        public string MetricCode { get; set; }
        public int TriggerType { get; set; }
        public int Status { get; set; }
        public bool IsClosed { get; set; }
        public DateTime CreatedUtcDateTime { get; set; }
        public DateTime UpdatedUtcDateTime { get; set; }
    }
}
