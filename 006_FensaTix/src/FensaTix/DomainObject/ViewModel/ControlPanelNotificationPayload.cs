using System.Collections.Generic;

namespace FensaTix.DomainObject.ViewModel
{
    /// <summary>
    /// The payload of a control panel notification action: who gets it (users and user groups) and what it says (a
    /// message template, else the literal content).
    /// </summary>
    public class ControlPanelNotificationPayload
    {
        public long? MessageTemplateId { get; set; }
        public List<long> RecipientIds { get; set; }
        public List<long> RecipientGroups { get; set; }
        public string MessageContent { get; set; }
        public int? NotificationType { get; set; }
    }

    /// <summary>
    /// One control panel notification for one user.
    /// </summary>
    public class ControlPanelNotificationMessage
    {
        public long UserId { get; set; }
        public int NotificationType { get; set; }
        public string MessageContent { get; set; }
    }
}
