/*
 * Ties a notification message to a user or a device, with a read status, when that status changed
 * and where it was read; UserId is nullable, so a link may name only a device.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    using System;
    
    public partial class NotificationUserLinks {
        public System.Guid Id { get; set; }
        public System.Guid NotificationMessageId { get; set; }
        public Nullable<long> UserId { get; set; }
        public string DeviceId { get; set; }
        public int ReadStatus { get; set; }
        public Nullable<System.DateTime> ReadStatusUpdatedDateTime { get; set; }
        public int NotificationReadSource { get; set; }
    
        public virtual Users User { get; set; }
    }
}
