/*
 * Log record of a change to an entity, given by company, enum type and string id, with changelog,
 * name and message.
 */
using VelbeMex.Enums;

namespace VelbeMex.ViewModel
{
    public class EventActivityLogVM : LogBaseVM
    {
        public long CompanyId { get; set; }
        public EntityType EntityType { get; set; }
        public string EntityId { get; set; }

        public string Changelog { get; set; }
        public string Name { get; set; }

        public string Message { get; set; }
    }
}
