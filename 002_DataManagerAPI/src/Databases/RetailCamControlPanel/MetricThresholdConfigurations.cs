/*
 * One threshold value of a metric definition, optionally narrowed by a nullable Type and a TypeId
 * string, with default, client-server and soft-delete flags and create and update times.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    using System;
    
    public partial class MetricThresholdConfigurations {
        public long Id { get; set; }
        public long MetricDefinitionId { get; set; }
        public System.Guid ServerGuid { get; set; }
        public Nullable<int> Type { get; set; }
        public string TypeId { get; set; }
        public double ThresholdValue { get; set; }
        public bool IsDefault { get; set; }
        public bool IsCreatedOnClientServer { get; set; }
        public bool IsDeleted { get; set; }
        public System.DateTime CreatedDateTime { get; set; }
        public System.DateTime UpdatedDateTime { get; set; }
    
        /// <summary>
        /// Required link through MetricDefinitionId: deleting a tracked definition whose
        /// configurations are tracked makes SaveChanges throw.
        /// </summary>
        public virtual MetricDefinitions MetricDefinition { get; set; }
    }
}
