/*
 * Whether access is granted at site group level (1) or at site level (2).
 */
using System.ComponentModel;

namespace VelbeMex.Enums
{
    public enum UserAccessTypeEnum
    {
        [Description("SiteGroupLevel")]
        SiteGroupLevel = 1,

        [Description("SiteLevel")]
        SiteLevel = 2,
    }
}
