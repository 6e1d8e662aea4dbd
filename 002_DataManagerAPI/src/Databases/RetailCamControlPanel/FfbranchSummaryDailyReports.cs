namespace DataManagerAPI.Databases.RetailCamControlPanel {
    public partial class FfbranchSummaryDailyReports {
        public long Id { get; set; }
        public long BranchId { get; set; }
        public long Date { get; set; }
        public int ValueIn { get; set; }
        public int ValueOut { get; set; }
        public long AggregationStatus { get; set; }
    }
}
