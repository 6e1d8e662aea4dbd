/*
 * Links one user to a booking as host or not, with a workspace user type code; DeletedDateTime is
 * non-nullable, so a row that is not deleted still carries a date, DateTime.MinValue by default.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    using System;
    
    public partial class WorkspaceAttendees {
        public System.Guid Id { get; set; }
        public long UserId { get; set; }
        public bool IsHost { get; set; }
        public int WorkspaceUserType { get; set; }
        public bool IsDeleted { get; set; }
        public System.DateTime DeletedDateTime { get; set; }
        public System.Guid BookingId { get; set; }
    
        public virtual BookingSchedules Booking { get; set; }
    }
}
