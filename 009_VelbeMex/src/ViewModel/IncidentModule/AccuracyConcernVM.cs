/*
 * Record of an accuracy concern tied to a string incident id. Every value-type field is nullable,
 * so any of them can stay unset instead of reading as zero or DateTime.MinValue.
 */
using System;

namespace VelbeMex.ViewModel.IncidentModule
{
    public class AccuracyConcernVM
    {
        public Guid? Id { get; set; }
        public DateTime? CreatedUtcDateTime { get; set; }
        public string IncidentId { get; set; }
        public long? Status { get; set; }
        public long? UpdatedBy { get; set; }
        public DateTime? LastUpdatedUtcDateTime { get; set; }
        public long? EntityType { get; set; }
        public string EntityTypeId { get; set; }
    }
}
