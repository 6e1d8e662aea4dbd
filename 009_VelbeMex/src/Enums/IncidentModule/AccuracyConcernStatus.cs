/*
 * Accuracy concern states, Pending 1 and Completed 2, with matching Description texts.
 */
using System.ComponentModel;

namespace VelbeMex.Enums.IncidentModule
{
    public enum AccuracyConcernStatus
    {
        [Description("Pending")]
        Pending = 1,

        [Description("Completed")]
        Completed = 2,
    }
}
