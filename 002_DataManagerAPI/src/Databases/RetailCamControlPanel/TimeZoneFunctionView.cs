/*
 * Holds one snapshot of UTC time, local time, two zone names, a daylight-saving flag and the
 * current offset; every value is nullable, and the offset appears both as text and as seconds.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    using System;
    
    public partial class TimeZoneFunctionView {
        public Nullable<System.DateTime> CurrentUtcTime { get; set; }
        public Nullable<System.DateTime> CurrentLocalTime { get; set; }
        public string SystemTimeZoneName { get; set; }
        public string DbtimeZoneName { get; set; }
        public string CurrentUtcOffset { get; set; }
        public Nullable<bool> IsCurrentlyDst { get; set; }
        public Nullable<long> OffsetSeconds { get; set; }
    }
}
