/*
 * Generic incident log entry: a string id, the incident type, a creation time, a log status, an
 * untyped Detail and a version string.
 */
using VelbeMex.Enums.IncidentModule;
using VelbeMex.Enums.LogModule;
using System;

namespace VelbeMex.ViewModel.IncidentModule
{
    public class IncidentVM
    {
        public string Id { get; set; }
        public IncidentType IncidentType { get; set; }
        /// <summary>
        /// Set to the UTC time of construction unless it is overwritten.
        /// </summary>
        public DateTime? CreatedUtcDateTime { set; get; } = DateTime.UtcNow;
        public LogStatusEnum Status { get; set; }
        public object Detail { get; set; }
        public string Version { get; set; }
    }
}
