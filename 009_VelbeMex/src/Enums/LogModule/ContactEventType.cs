/*
 * Identifies which contact entity a log event concerns, valued 1 to 3.
 */
namespace VelbeMex.Enums.LogModule
{
    public enum ContactEventType
    {
        Contact = 1,
        ContactGroup,
        ContactGroupLink
    }
}
