/*
 * Outcome recorded on a log entry, where Success is 1 and Failed is 2.
 */
namespace VelbeMex.Enums.LogModule
{
    public enum LogStatusEnum
    {
        Success = 1,
        Failed = 2
    }
}
