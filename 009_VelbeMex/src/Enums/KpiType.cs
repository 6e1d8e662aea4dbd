/*
 * Four KPI kinds, from sales revenue to footfall, valued 1 to 4.
 */
namespace VelbeMex.Enums
{
    public enum KpiType
    {
        SalesRevenue = 1,
        SalesConversion = 2,
        AverageBasketSize = 3,
        Footfall = 4,
    }
}
