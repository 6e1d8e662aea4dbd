/*
 * Holds one row combining company, branch, area, group and metric threshold settings as plain
 * properties. Only CompanyId and ThresholdCount are non-nullable, so every other key and value may
 * be absent; AreaId, WidgetId and AreaGroupId are strings while the other ids are longs.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    using System;
    
    public partial class ThresholdConfigurationView {
        public long CompanyId { get; set; }
        public string CompanyName { get; set; }
        public string CompanyCode { get; set; }
        public Nullable<long> BranchId { get; set; }
        public string BranchName { get; set; }
        public string BranchCode { get; set; }
        public string AreaId { get; set; }
        public string AreaName { get; set; }
        public string WidgetId { get; set; }
        public Nullable<long> SiteGroupId { get; set; }
        public string SiteGroupName { get; set; }
        public string AreaGroupId { get; set; }
        public string AreaGroupName { get; set; }
        public Nullable<long> MetricDefinitionId { get; set; }
        public Nullable<long> MetricThresholdSettingId { get; set; }
        public Nullable<int> Type { get; set; }
        public string MetricCode { get; set; }
        public string ThresholdDefinition { get; set; }
        public int ThresholdCount { get; set; }
        public Nullable<bool> IsDefault { get; set; }
        /// <summary>
        /// ThresholdValue can be null even when ThresholdCount is above zero; no rule here ties the
        /// two together.
        /// </summary>
        public Nullable<double> ThresholdValue { get; set; }
        public Nullable<System.DateTime> CreatedDateTime { get; set; }
        public Nullable<System.DateTime> UpdatedDateTime { get; set; }
    }
}
