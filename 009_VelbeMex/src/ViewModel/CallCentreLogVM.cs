/*
 * Log record of a call, with integer call type and call centre id.
 */
namespace VelbeMex.ViewModel
{
    public class CallCentreLogVM : LogBaseVM
    {
        public int CallType { get; set; }
        public long CallCentreId { get; set; }
    }
}
