/*
 * Wifi settings in one numbering. Values 0 to 3 set access, with Default showing an empty text,
 * and 4 to 7 form a detection group. NONE (6) and Disabled (3) are separate values.
 */
using System.ComponentModel;

namespace VelbeMex.Enums
{
    public enum Wifi
    {
        [Description("")]
        Default = 0,

        [Description("Public")]
        Public = 1,

        [Description("Private")]
        Private = 2,

        [Description("Disabled")]
        Disabled = 3,

        // The detection a company's devices use (CompanyManager.UpdateWifi).
        [Description("Detect floor")]
        DETECTFLOOR = 4,

        [Description("Detect shopper")]
        DETECTSHOPPER = 5,

        [Description("None")]
        NONE = 6,

        [Description("Wifi counting")]
        WIFICOUNTING = 7,
    }
}
