/*
 * Store kinds valued 1 to 6, each shown through its Description text. The texts add spaces, and
 * for value 1 a hyphenated form that the member name does not share.
 */
using System.ComponentModel;

namespace VelbeMex.Enums
{
    public enum StoreType
    {
        [Description("High-Street Store")]
        HighSheetStore = 1,

        [Description("Mall Store")]
        MallStore = 2,

        [Description("Standalone Store")]
        StandaloneStore = 3,

        [Description("Outlet Store")]
        OutletStore = 4,

        [Description("Tourist Store")]
        TouristStore = 5,

        [Description("Transit Store")]
        TransitStore = 6,
    }
}
