/*
 * Three target growth values for an integer store type. JSON input must include CompanyId and
 * ValueDateTime, and omitted growth values read as 0.
 */
using Newtonsoft.Json;
using System;

namespace VelbeMex.ViewModel.SalesTrackerApp
{
    public class StoreTypeMonthlyTargetVM
    {
        public long Id { get; set; }
        [JsonRequired]
        public long CompanyId { get; set; }
        public DateTime? DateCreated { get; set; }
        public DateTime? DateUpdated { get; set; }
        public int StoreType { get; set; }
        public double FensatixTargetGrowth { get; set; }
        public double SalesConversionTargetGrowth { get; set; }
        public double AverageBasketSizeTargetGrowth { get; set; }
        [JsonRequired]
        public DateTime? ValueDateTime { get; set; }
    }
}
