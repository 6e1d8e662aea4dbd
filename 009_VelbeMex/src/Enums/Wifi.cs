using System.ComponentModel;

namespace VelbeMex.Enums
{
    /// <summary>
    /// Default (0) has an empty label and is separate from Disabled (3).
    /// </summary>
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
    }
}
