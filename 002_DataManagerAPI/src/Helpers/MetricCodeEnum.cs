/*
 * Five metric members numbered 1–5, with numbering separate from EnumItem.MetricCode.
 */
namespace DataManagerAPI.Helpers
{
    public enum MetricCodeEnum
    {
        S001_1 = 1,
        SO01_11 = 2,
        SO01_21 = 3,
        SO01_12 = 4,
        FC05 = 5,
    }
}
