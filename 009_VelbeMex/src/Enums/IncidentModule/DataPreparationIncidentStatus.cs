/*
 * Data preparation incident states valued 1 to 3: pending, completed or cancelled, each with its
 * display text.
 */
using System.ComponentModel;

namespace VelbeMex.Enums.IncidentModule
{
    public enum DataPreparationIncidentStatus
    {
        [Description("Pending")]
        Pending = 1,

        [Description("Completed")]
        Completed = 2,
        
        [Description("Cancelled")]
        Cancelled = 3,
    }
}
