/*
 * Whether a call attempt is done. None is 0, the default, and its Description text is empty.
 */
using System.ComponentModel;

namespace VelbeMex.Enums
{
    public enum CallAttempt
    {
        [Description("")]
        None = 0,

        [Description("Done")]
        Done = 1
    }
}
