/*
 * One app kind, SalesTracker at 1. A zero value names no member.
 */
namespace VelbeMex.Enums
{
    public enum AppType
    {
        SalesTracker = 1,
    }
}
