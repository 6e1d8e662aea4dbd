using System.Collections.Generic;
using VelbeMex.Enums;

namespace FensaTix.DomainObject.ViewModel
{
    /// <summary>
    /// A message to send through a message gateway (MessageType): Novu triggers the template for each recipient,
    /// Rocket.Chat posts the text to each channel or user.
    /// </summary>
    public class SendMessageRequest
    {
        public MessageEnum MessageType { get; set; }
        public string TemplateId { get; set; }
        public List<string> Recipients { get; set; } = new List<string>();
        public string Subject { get; set; }
        public string Content { get; set; }
        public Dictionary<string, object> Payload { get; set; }
    }
}
