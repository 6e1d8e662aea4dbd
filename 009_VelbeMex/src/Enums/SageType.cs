/*
 * Two members, UK at 1 and KL at 2. Zero names no member.
 */
namespace VelbeMex.Enums
{
    public enum SageType
    {
        UK = 1,
        KL = 2,
    }
}
