/*
 * Same shape as CallAttempt: None (0, with an empty text) or Done (1).
 */
using System.ComponentModel;

namespace VelbeMex.Enums
{
    public enum SecondEmailAttempt
    {
        [Description("")]
        None = 0,

        [Description("Done")]
        Done = 1
    }
}
