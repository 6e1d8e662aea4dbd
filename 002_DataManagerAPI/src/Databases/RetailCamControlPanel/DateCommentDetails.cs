/*
 * Attaches a UTC time range to one user comment by UserCommentId; EntityCommentDetails attaches
 * entities the same way.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    using System;
    
    public partial class DateCommentDetails {
        public long Id { get; set; }
        public long UserCommentId { get; set; }
        public System.DateTime StartUtcDateTime { get; set; }
        public System.DateTime EndUtcDateTime { get; set; }
    }
}
