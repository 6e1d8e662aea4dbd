using System;

namespace VelbeMex.ViewModel
{
    /// <summary>
    /// One day of a site's opening hours; Day is the day of the week (0 = Sunday).
    /// </summary>
    public class OperatingHour
    {
        public int Day { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public bool IsDayOff { get; set; }
    }
}
