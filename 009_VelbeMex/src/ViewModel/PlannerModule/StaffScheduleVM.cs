using System;

namespace VelbeMex.ViewModel
{
    /// <summary>
    /// One shift of a staff member at a site, with its break and wage; Id 0 on an upsert adds a shift.
    /// </summary>
    public class StaffScheduleVM
    {
        public long Id { get; set; }
        public long CompanyId { get; set; }
        public long SiteId { get; set; }
        public long StaffId { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public DateTime? BreakStartTime { get; set; }
        public DateTime? BreakEndTime { get; set; }
        public double Wage { get; set; }
    }

    /// <summary>
    /// A shift the staff member worked.
    /// </summary>
    public class ActualStaffScheduleVM : StaffScheduleVM
    {
    }

    /// <summary>
    /// A shift changed by hand from the planner's suggestion.
    /// </summary>
    public class ModifyScheduleVM : StaffScheduleVM
    {
    }

    /// <summary>
    /// A shift suggested by the planner.
    /// </summary>
    public class SuggestedScheduleVM : StaffScheduleVM
    {
    }
}
