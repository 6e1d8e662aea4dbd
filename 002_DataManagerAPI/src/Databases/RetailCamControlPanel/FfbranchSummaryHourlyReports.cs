/*
 * Hourly in and out totals of a branch at ValueDateTime; ValueIn2 and ValueOut2 are nullable, so a
 * row may leave them empty, unlike ValueIn and ValueOut.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    using System;
    
    public partial class FfbranchSummaryHourlyReports {
        public long Id { get; set; }
        public long BranchId { get; set; }
        public System.DateTime ValueDateTime { get; set; }
        public int ValueIn { get; set; }
        public int ValueOut { get; set; }
        public Nullable<int> ValueIn2 { get; set; }
        public Nullable<int> ValueOut2 { get; set; }
        public long AggregationStatus { get; set; }
    }
}
