/*
 * Describes a data-preparation incident: its status and trigger, the UTC window of the affected
 * data, entity list and metric strings, the company, an optional rule and an optional time
 * granularity.
 */
using System;

namespace VelbeMex.ViewModel.IncidentModule
{
    public class DataPreparationIncidentVM
    {
        public long Id { get; set; }
        public int Status { get; set; }
        public DateTime? UtcUpdatedDateTime { get; set; }
        public int TriggerBy { get; set; }
        public DateTime? UtcDataStartDateTime { get; set; }
        public DateTime? UtcDataEndDateTime { get; set; }
        /// <summary>
        /// Defaults to the UTC time the object is built; a caller or deserializer can still
        /// overwrite it, null included.
        /// </summary>
        public DateTime? UtcCreatedDateTime { set; get; } = DateTime.UtcNow;
        public string EntityList { get; set; }
        public string Metric { get; set; }
        public string IncidentId { get; set; }
        public long CompanyId { get; set; }
        public long? RuleId { get; set; }
        public long EntityType { get; set; }
        public int? TimeGranularity { get; set; }
    }
}
