/*
 * Log record of site activity: site id plus a message.
 */
namespace VelbeMex.ViewModel
{
    public class SiteActivityVM : LogBaseVM
    {
        public long SiteId { get; set; }
        public string Message { get; set; }
    }
}
