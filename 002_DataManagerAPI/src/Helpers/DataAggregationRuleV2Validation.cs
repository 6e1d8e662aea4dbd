namespace DataManagerAPI.Helpers
{
    /// <summary>
    /// The states the counting-data tally writes: the aggregation state of a branch summary report.
    /// </summary>
    public static class DataAggregationRuleV2Validation
    {
        /// <summary>
        /// How a branch summary report row came to hold its values (AggregationStatus).
        /// </summary>
        public enum BrancSummaryAggregationStatusEnum
        {
            MANUAL = 1,
        }
    }
}
