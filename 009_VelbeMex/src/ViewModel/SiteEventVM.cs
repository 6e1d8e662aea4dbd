/*
 * Log record of a site event with site id, name, message and enum type.
 */
using VelbeMex.Enums;

namespace VelbeMex.ViewModel
{
    public class SiteEventVM : LogBaseVM
    {
        public long SiteId { get; set; }
        public string SiteName { get; set; }
        public string Message { get; set; }
        public SiteEventType EventType { get; set; }
    }
}
