/*
 * State of a helpdesk incident, with enums for type, status, diagnostics and entity type, plus who
 * last updated it and when, a snooze end time and an optional assignee.
 */
using VelbeMex.Enums;
using VelbeMex.Enums.IncidentModule;
using System;

namespace VelbeMex.ViewModel.IncidentModule
{
    public class HelpdeskIncidentVM
    {
        public long Id { get; set; }
        public HelpdeskIncidentType HelpdeskIncidentType { get; set; }
        public string IncidentId { get; set; }
        public HelpdeskIncidentStatus HelpdeskIncidentStatus { get; set; }
        public HelpdeskIncidentDiagnostics Diagnostics { get; set; }
        public string DiagnosticsRemarks { get; set; }
        public long UpdatedBy { get; set; }
        public DateTime LastUpdatedUtcDateTime { get; set; }
        public EntityType EntityType { get; set; }
        public string EntityTypeId { get; set; }
        /// <summary>
        /// Not nullable, so when no value is set this reads DateTime.MinValue, not null.
        /// </summary>
        public DateTime SnoozeEndDate { get; set; }
        public int? Assignee { set; get; }
    }
}
