/*
 * Activation states valued 1 to 3. No member is 0, so default(Activation) is not a named value.
 */
using System.ComponentModel;

namespace VelbeMex.Enums
{
    public enum Activation
    {
        [Description("Pre-activation")]
        PREACTIVATION = 1,

        [Description("Deactivated")]
        DEACTIVATED = 2,

        [Description("Activated")]
        ACTIVATED = 3,
    }
}
