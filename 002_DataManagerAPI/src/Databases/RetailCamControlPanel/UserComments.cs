/*
 * Stores a user's typed comment text within a company, stamped with its creation time in UTC.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    using System;
    
    public partial class UserComments {
        public long Id { get; set; }
        public int Type { get; set; }
        public long CompanyId { get; set; }
        public long UserId { get; set; }
        public string Comment { get; set; }
        public System.DateTime CreatedUtcDateTime { get; set; }
    }
}
