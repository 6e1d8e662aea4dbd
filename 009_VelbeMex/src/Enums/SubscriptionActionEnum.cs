/*
 * Subscription actions: Subscribe 1 and Unsubscribe 2. Zero names no member.
 */
namespace VelbeMex.Enums
{
    public enum SubscriptionActionEnum
    {
        Subscribe = 1,
        Unsubscribe = 2,
    }
}
