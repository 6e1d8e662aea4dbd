/*
 * Identifies an incident by numeric id, type, string incident id and owning entity, together with
 * the time its snooze ends.
 */
using VelbeMex.Enums;
using VelbeMex.Enums.IncidentModule;
using System;

namespace VelbeMex.ViewModel.IncidentModule
{
    public class SnoozeIncidentVM
    {
        public long Id { get; set; }
        public IncidentType IncidentType { get; set; }
        public string IncidentId { get; set; }
        public EntityType EntityType { get; set; }
        public string EntityTypeId { get; set; }
        public DateTime SnoozeEndDate { get; set; }
    }
}
