/*
 * Payment actions. AddPayment at 1 is the only member.
 */
namespace VelbeMex.Enums
{
    public enum PaymentActionEnum
    {
        AddPayment = 1,
    }
}
