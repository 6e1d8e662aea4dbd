/*
 * A tag found by serial, with an optional branch, counter serial, product and template.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    using System;
    
    public partial class EslTags {
        public System.Guid Id { get; set; }
        public Nullable<long> BranchId { get; set; }
        public string Serial { get; set; }
        public string CounterSerial { get; set; }
        public Nullable<long> ProductId { get; set; }
        /// <summary>
        /// Nullable long, the same type as the Esltemplates key, so a tag may have no template.
        /// </summary>
        public Nullable<long> EsltemplateId { get; set; }
    }
}
