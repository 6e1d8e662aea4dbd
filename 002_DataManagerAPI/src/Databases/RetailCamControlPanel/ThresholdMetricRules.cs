/*
 * Holds one threshold rule for a metric code and links it to its parent AlertRules row through
 * AlertRuleId and the AlertRule navigation property.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    public partial class ThresholdMetricRules {
        public long Id { get; set; }
        public string MetricCode { get; set; }
        public int Granularity { get; set; }
        public int MonitorCondition { get; set; }
        public string TargetThreshold { get; set; }
        public long AlertRuleId { get; set; }
    
        public virtual AlertRules AlertRule { get; set; }
    }
}
