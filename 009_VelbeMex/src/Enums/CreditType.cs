/*
 * Two credit kinds, Verification and Warranty, valued 1 and 2.
 */
namespace VelbeMex.Enums
{
    public enum CreditType
    {
        Verification = 1,
        Warranty = 2,
    }
}
