/*
 * Per-site target growth values for four measures. Newtonsoft deserialization requires the
 * CompanyId, SiteId and ValueDateTime keys. The growth fields are plain doubles, so any that are
 * omitted read as 0.
 */
using Newtonsoft.Json;
using System;

namespace VelbeMex.ViewModel.SalesTrackerApp
{
    public class SiteMonthlyTargetVM
    {
        public long Id { get; set; }
        [JsonRequired]
        public long CompanyId { get; set; }
        [JsonRequired]
        public long SiteId { get; set; }
        public DateTime? DateCreated { get; set; }
        public DateTime? DateUpdated { get; set; }
        public double FensatixTargetGrowth { get; set; }
        public double SalesConversionTargetGrowth { get; set; }
        public double AverageBasketSizeTargetGrowth { get; set; }
        public double SalesTargetGrowth { get; set; }
        [JsonRequired]
        public DateTime? ValueDateTime { get; set; }
    }
}
