/*
 * Price tiers for end customers or resellers, with display texts from DescriptionAttribute.
 */
using System.ComponentModel;

namespace VelbeMex.Enums
{
    public enum CustomerPriceType
    {
        [Description("End Customer")]
        EndCustomer = 1,

        [Description("Reseller")]
        Reseller = 2,
    }
}
