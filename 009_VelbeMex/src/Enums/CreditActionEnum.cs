/*
 * Credit actions, adding or consuming, valued 1 and 2. Zero names no member.
 */
namespace VelbeMex.Enums
{
    public enum CreditActionEnum
    {
        AddCredit = 1,
        ConsumeCredit = 2,
    }
}
