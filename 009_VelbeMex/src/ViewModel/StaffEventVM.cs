/*
 * Staff event log record; CreatedUtcDateTime, Status and Detail hide the inherited members, so
 * LogBaseVM-typed code reads separate values.
 */
using VelbeMex.Enums;
using System;

namespace VelbeMex.ViewModel
{
    public class StaffEventVM : LogBaseVM
    {
        public StaffEventType StaffEventType { get; set; }
        public string StaffEvent { get; set; }

        public DateTime CreatedUtcDateTime { get; set; }
        public string Status { get; set; }
        public string Detail { get; set; }
    }
}
