/*
 * Pairs a function name with a metric id for one custom dashboard widget; only the widget has a
 * navigation property, not MetricId.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    public partial class WidgetMetricSets {
        public long Id { get; set; }
        public string FunctionName { get; set; }
        public long CustomDashboardWidgetId { get; set; }
        public long MetricId { get; set; }
    
        public virtual CustomDashboardWidgets CustomDashboardWidget { get; set; }
    }
}
