/*
 * Dashboard visibility, private or public, valued 1 and 2. Zero names no member.
 */
using System.ComponentModel;

namespace VelbeMex.Enums
{
    public enum DashboardPrivacy
    {
        [Description("Private")]
        Private = 1,

        [Description("Public")]
        Public = 2,
    }
}
