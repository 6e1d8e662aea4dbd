/*
 * Describes one contact's membership in a group. It carries both the numeric ids and the display
 * names for contact type and group type, and nothing ties each name to its id.
 */
using FensaTix.TORTELIOEnum;

namespace FensaTix.v3.Domain.Objects
{
    public class RecipientGroupListModel
    {
        public long? ContactId { get; set; }
        public string Name { get; set; }
        public string Email { get; set; }
        public long? ContactTypeId { get; set; }
        public string ContactType { get; set; }
        public long? GroupId { get; set; }
        public long? GroupTypeId { get; set; }
        public string GroupType { get; set; }
        public long? EntityType { get; set; }
        public long? Category { get; set; }
        public string CompanyId { get; set; }
    }
}
