/*
 * Expected accuracy bands, with 1 the highest band and 4 below 80 percent. The labels come from
 * the Description texts.
 */
using System.ComponentModel;

namespace VelbeMex.Enums
{
    public enum ExpectedAccuracy
    {
        [Description("> 95%")]
        Over95 = 1,

        [Description("90 - 95%")]
        Between9095 = 2,

        [Description("80 - 89%")]
        Between8089 = 3,

        [Description("< 80%")]
        Below80 = 4,
    }
}
