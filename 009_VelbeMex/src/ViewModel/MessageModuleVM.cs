/*
 * Message log record tagged with a MessageEnum message type.
 */
using VelbeMex.Enums;

namespace VelbeMex.ViewModel
{
    public class MessageModuleVM : LogBaseVM
    {
        public MessageEnum MessageType { get; set; }
    }
}
