/*
 * Stores one company's import header mapping as a single text value, keyed by a Guid rather than a
 * number and linked to Companies.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    using System;
    
    public partial class UserDefinedImportFileHeaderMappings {
        public System.Guid Id { get; set; }
        public long CompanyId { get; set; }
        public string MappingDetails { get; set; }
        public System.DateTime RowCreatedDateTime { get; set; }
    
        public virtual Companies Company { get; set; }
    }
}
