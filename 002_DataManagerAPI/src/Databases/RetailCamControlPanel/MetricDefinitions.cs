/*
 * A metric of a company on a server named by ServerGuid: its code, the count and text definition
 * of its thresholds, flags for client-server creation and soft deletion, and create, update and
 * delete times; its threshold configurations hang off it as a one-to-many collection.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    using System;
    using System.Collections.Generic;
    
    public partial class MetricDefinitions {
        /// <summary>
        /// Starts the collection empty, so configurations can be added to a new definition at once.
        /// </summary>
        public MetricDefinitions() {
            this.MetricThresholdConfigurations = new HashSet<MetricThresholdConfigurations>();
        }
    
        public long Id { get; set; }
        public System.Guid ServerGuid { get; set; }
        public long CompanyId { get; set; }
        public string MetricCode { get; set; }
        public int ThresholdCount { get; set; }
        public string ThresholdDefinition { get; set; }
        public bool IsCreatedOnClientServer { get; set; }
        public bool IsDeleted { get; set; }
        public System.DateTime CreatedDateTime { get; set; }
        public System.DateTime UpdatedDatetime { get; set; }
        public Nullable<System.DateTime> DeletedDateTime { get; set; }
    
        public virtual ICollection<MetricThresholdConfigurations> MetricThresholdConfigurations { get; set; }
    }
}
