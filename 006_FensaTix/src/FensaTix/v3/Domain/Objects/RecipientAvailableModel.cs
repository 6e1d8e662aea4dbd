/*
 * Holds one selectable recipient: a plain numeric id with a name and an email.
 */
using FensaTix.TORTELIOEnum;

namespace FensaTix.v3.Domain.Objects
{
    public class RecipientAvailableModel
    {
        public long ID { get; set; }
        public string Name { get; set; }
        public string Email { get; set; }
    }
}
