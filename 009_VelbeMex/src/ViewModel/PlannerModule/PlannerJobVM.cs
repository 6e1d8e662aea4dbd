/*
 * Planner job log entry built like the incident and task entries: string id, job type, job id, UTC
 * creation time that defaults to construction time, log status, untyped Detail and version.
 */
using VelbeMex.Enums;
using VelbeMex.Enums.LogModule;
using System;

namespace VelbeMex.ViewModel.PlannerModule
{
    public class PlannerJobVM
    {
        public string Id { get; set; }
        public PlannerJobType DataType { get; set; }
        public string JobId { get; set; }
        public DateTime? CreatedUtcDateTime { set; get; } = DateTime.UtcNow;
        public LogStatusEnum Status { get; set; }
        public object Detail { get; set; }
        public string Version { get; set; }
    }
}
