/*
 * Holds one guest's name and email for a company and server, with the creator's id; IsDeleted and
 * a non-nullable DeletedDateTime sit side by side, so check the flag, not the date.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    using System;
    
    public partial class WorkspaceGuests {
        public long Id { get; set; }
        public string Name { get; set; }
        public string Email { get; set; }
        public System.Guid ServerGuid { get; set; }
        public long CompanyId { get; set; }
        public long CreatedBy { get; set; }
        public System.DateTime CreatedDateTime { get; set; }
        public bool IsDeleted { get; set; }
        public System.DateTime DeletedDateTime { get; set; }
    }
}
