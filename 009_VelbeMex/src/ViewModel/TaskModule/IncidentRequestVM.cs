/*
 * Incident record linked to a task id. Every numeric and date field is nullable, so unset values
 * stay null, and codes such as type, status and diagnostic are plain nullable ints, not enums.
 */
using System;

namespace VelbeMex.ViewModel.TaskModule
{
    public class IncidentRequestVM
    {
        public long Id { get; set; }
        public int? IncidentType { get; set; }
        public string TaskId { get; set; }
        public DateTime? CreatedUtcDateTime { get; set; }
        public string Description { get; set; }
        public int? Status { get; set; }
        public int? Diagnostic { get; set; }
        public string DiagnosticRemark { get; set; }
        public int? UpdateBy { get; set; }
        public DateTime? LastUpdatedUtcDateTime { get; set; }
        public int? EntityType { get; set; }
        public string EntityTypeId { get; set; }
    }
}
