/*
 * Records one scored analysis of a metric for a typed target, with when the event occurred, ended
 * and was analyzed.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    using System;
    
    public partial class SiteHealthChecks {
        public long Id { get; set; }
        /// <summary>
        /// Type is an int, while TypeId is text rather than a number.
        /// </summary>
        public int Type { get; set; }
        public string TypeId { get; set; }
        public string MetricCode { get; set; }
        public int AnalyzeType { get; set; }
        /// <summary>
        /// May be null, as may EventEndDateTime, so readers must handle rows without them.
        /// </summary>
        public Nullable<double> Score { get; set; }
        public System.DateTime EventOccuredDateTime { get; set; }
        public Nullable<System.DateTime> EventEndDateTime { get; set; }
        public System.DateTime AnalyzeDateTime { get; set; }
    }
}
