/*
 * Company-level target growth value; Newtonsoft deserialization rejects input that lacks CompanyId
 * or ValueDateTime.
 */
using Newtonsoft.Json;
using System;

namespace VelbeMex.ViewModel.SalesTrackerApp
{
    public class CompanyMonthlyTargetVM
    {
        public long Id { get; set; }
        [JsonRequired]
        public long CompanyId { get; set; }
        public DateTime? DateCreated { get; set; }
        public DateTime? DateUpdated { get; set; }
        public double TargetGrowth { get; set; }
        /// <summary>
        /// JsonRequired also rejects an explicit null, even though the type is nullable.
        /// </summary>
        [JsonRequired]
        public DateTime? ValueDateTime { get; set; }
    }
}
