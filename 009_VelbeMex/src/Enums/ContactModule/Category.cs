/*
 * Whether an entry is a contact or a recipient. Contact is 0, the default.
 */
namespace VelbeMex.Enums.ContactModule
{
    public enum Category
    {
        Contact = 0,
        Recipient = 1,
    }
}
