/*
 * A single data kind, CountingData, at 1. Zero names no member.
 */
namespace VelbeMex.Enums
{
    public enum DataTypeEnum
    {
        CountingData = 1,
    }
}
