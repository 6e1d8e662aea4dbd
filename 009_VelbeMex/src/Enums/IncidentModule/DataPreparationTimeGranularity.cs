/*
 * Hourly (0) or daily (1) granularity. An unset value reads as Hourly.
 */
using System.ComponentModel;

namespace VelbeMex.Enums.IncidentModule
{
    public enum DataPreparationTimeGranularity
    {
        [Description("Hourly")]
        Hourly = 0,

        [Description("Daily")]
        Daily = 1,
    }
}
