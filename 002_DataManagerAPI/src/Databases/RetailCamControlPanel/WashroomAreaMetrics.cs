namespace DataManagerAPI.Databases.RetailCamControlPanel {
    using System;

    /// <summary>
    /// A metric of a washroom area: its threshold and its current value.
    /// </summary>
    public partial class WashroomAreaMetrics {
        public long Id { get; set; }
        public long AreaId { get; set; }
        public string MetricCode { get; set; }
        public double ThresholdValue { get; set; }
        public double CurrentValue { get; set; }
        public DateTime LastUpdatedDateTime { get; set; }
    }
}
