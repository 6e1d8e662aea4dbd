namespace DataManagerAPI.Databases.RetailCamControlPanel {
    using System;
    using System.ComponentModel.DataAnnotations;

    /// <summary>
    /// The data prepared for a patching job (Data: the entities and their scaled values, as JSON) until it is patched.
    /// </summary>
    public partial class DataPreparationJobs {
        [Key]
        public string JobId { get; set; }
        public string Metric { get; set; }
        public Nullable<int> TimeGranularity { get; set; }
        public string Data { get; set; }
        public DateTime CreatedUtcDateTime { get; set; }
        public Nullable<DateTime> PatchedUtcDateTime { get; set; }
    }
}
