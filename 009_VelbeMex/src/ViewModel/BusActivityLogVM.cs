/*
 * Log record of a change to a bus entity, with company, changelog and message.
 */
using VelbeMex.Enums;

namespace VelbeMex.ViewModel
{
    public class BusActivityLogVM : LogBaseVM
    {
        /// <summary>
        /// Bus event type, created , changed, etc
        /// </summary>
        public int Type { get; set; }

        /// <summary>
        /// Entity kind as an enum, unlike the int event Type above.
        /// </summary>
        public EntityType BusType { get; set; }
        public string BusTypeId { get; set; }
        public long CompanyId { get; set; }

        public string Changelog { get; set; }
        public string Message { get; set; }
    }
}
