using System;

namespace FensaTix.DomainObject.ViewModel
{
    /// <summary>
    /// A notification of a user: the link (Id) and the message it points to.
    /// </summary>
    public class NotificationVM
    {
        public Guid Id { get; set; }
        public Guid NotificationMessageId { get; set; }
        public long? UserId { get; set; }
        public string MessageContent { get; set; }
        public DateTime? NotificationDateTime { get; set; }
        public int ReadStatus { get; set; }
        public DateTime? ReadStatusUpdatedDateTime { get; set; }
        public int NotificationReadSource { get; set; }
    }
}
