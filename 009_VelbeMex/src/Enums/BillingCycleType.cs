/*
 * Billing cycle lengths, quarterly or annual, with display texts from DescriptionAttribute.
 */
using System.ComponentModel;

namespace VelbeMex.Enums
{
    public enum BillingCycleType
    {
        [Description("Quarterly")]
        QUARTERLY = 1,

        [Description("Annually")]
        ANNUALLY = 2,
    }
}
