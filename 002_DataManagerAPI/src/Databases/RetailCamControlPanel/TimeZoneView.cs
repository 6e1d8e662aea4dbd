/*
 * Has the same seven fields and types as TimeZoneFunctionView: a UTC and local time pair, two zone
 * names, a text offset, a daylight-saving flag and an offset in seconds, all nullable.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    using System;
    
    public partial class TimeZoneView {
        public Nullable<System.DateTime> CurrentUtcTime { get; set; }
        public Nullable<System.DateTime> CurrentLocalTime { get; set; }
        public string SystemTimeZoneName { get; set; }
        public string DbtimeZoneName { get; set; }
        public string CurrentUtcOffset { get; set; }
        public Nullable<bool> IsCurrentlyDst { get; set; }
        public Nullable<long> OffsetSeconds { get; set; }
    }
}
