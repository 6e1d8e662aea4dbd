/*
 * A call record: an integer opportunity, assignee, call type and status, nullable UTC creation,
 * update and completion times, and remark and incident id text.
 */
using System;

namespace FensaTix.Database.Module.IncidentModule
{
    public class Call
    {
        public long Id { get; set; }
        public int OpportunityId { get; set; }
        public int CallType { get; set; }
        public int CallStatus { get; set; }
        public DateTime? UtcCallDoneDate { get; set; }
        public DateTime? UtcCreatedDateTime { get; set; }
        public DateTime? UtcUpdatedDateTime { get; set; }
        public int Assignee { get; set; }

        public string Remark { get; set; }
        public string IncidentId { get; set; }
    }
}
