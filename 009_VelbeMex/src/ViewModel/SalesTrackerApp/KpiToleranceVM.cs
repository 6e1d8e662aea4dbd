/*
 * A company's tolerance for an integer KPI code; deserialization throws a
 * JsonSerializationException unless CompanyId and ValueDateTime are present and not null.
 */
using Newtonsoft.Json;
using System;

namespace VelbeMex.ViewModel.SalesTrackerApp
{
    public class KpiToleranceVM
    {
        public long Id { get; set; }
        [JsonRequired]
        public long CompanyId { get; set; }
        public DateTime? DateCreated { get; set; }
        public DateTime? DateUpdated { get; set; }
        public int Kpi { get; set; }
        public double Tolerance { get; set; }
        [JsonRequired]
        public DateTime? ValueDateTime { get; set; }
    }
}
