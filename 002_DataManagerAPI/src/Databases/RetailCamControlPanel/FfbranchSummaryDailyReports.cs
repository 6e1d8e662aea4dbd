namespace DataManagerAPI.Databases.RetailCamControlPanel {
    public partial class FfbranchSummaryDailyReports {
        public long Id { get; set; }
        public long BranchId { get; set; }
        /// <summary>
        /// A Unix timestamp, not a DateTime: the tally stores ConvertToTimestamp() of the day.
        /// </summary>
        public long Date { get; set; }
        public int ValueIn { get; set; }
        public int ValueOut { get; set; }
        public long AggregationStatus { get; set; }
    }
}
