/*
 * Three contact user kinds valued 1 to 3. A zero value names no member.
 */
namespace VelbeMex.Enums.ContactModule
{
    public enum ContactType
    {
        RCCPV9User = 1,
        NormalUser = 2,
        ResellerUser = 3,
    }
}
