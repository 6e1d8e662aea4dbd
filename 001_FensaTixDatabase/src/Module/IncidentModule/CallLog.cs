/*
 * A call-log entry: a long id and call-centre id, nullable UTC creation time, integer call type,
 * and status, detail and message text.
 */
using System;

namespace FensaTix.Database.Module.IncidentModule
{
    public class CallLog
    {
        public long Id { get; set; }
        public DateTime? CreatedUtcDateTime { get; set; }
        public int CallType { get; set; }
        public string Status { get; set; }
        public string Detail { get; set; }
        public long CallCentreId { get; set; }
        public string Message { get; set; }
    }
}
