namespace DataManagerAPI.Databases.RetailCamControlPanel {
    using System;

    /// <summary>
    /// One shift of a staff member at a site: ScheduleType 1 actual, 2 modified, 3 suggested by the planner.
    /// </summary>
    public partial class StaffSchedules {
        public long Id { get; set; }
        public int ScheduleType { get; set; }
        public long CompanyId { get; set; }
        public long SiteId { get; set; }
        public long StaffId { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public Nullable<DateTime> BreakStartTime { get; set; }
        public Nullable<DateTime> BreakEndTime { get; set; }
        public double Wage { get; set; }
    }
}
