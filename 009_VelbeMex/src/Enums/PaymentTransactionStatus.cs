/*
 * Outcome of a payment transaction: Success 1 or Failed 2. Zero names no member.
 */
namespace VelbeMex.Enums
{
    public enum PaymentTransactionStatus
    {
        Success = 1,
        Failed = 2,
    }
}
