namespace DataManagerAPI.Databases.RetailCamControlPanel {
    using System;

    /// <summary>
    /// One stored result of a metric query (DataRetrieverService.GetData): the metric, the time and the total.
    /// </summary>
    public partial class QueryOutputs {
        public long Id { get; set; }
        public string MetricCode { get; set; }
        public int QueryId { get; set; }
        public int DataSource { get; set; }
        public DateTime ValueDateTime { get; set; }
        public long Total { get; set; }
    }
}
