/*
 * Log record of an area event with its area id, message and enum event type.
 */
using VelbeMex.Enums;

namespace VelbeMex.ViewModel
{
    public class AreaEventVM : LogBaseVM
    {
        public long AreaId { get; set; }
        public string Message { get; set; }
        public AreaEventType EventType { get; set; }
    }
}
