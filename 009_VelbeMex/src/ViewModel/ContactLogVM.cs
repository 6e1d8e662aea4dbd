/*
 * Contact log record with an event type and an activity type from the LogModule enums.
 */
using VelbeMex.Enums.LogModule;

namespace VelbeMex.ViewModel
{
    public class ContactLogVM : LogBaseVM
    {
        public ContactEventType ChangeType { get; set; }
        public VelbeMex.Enums.LogModule.ActivityType Type { get; set; }
    }
}
