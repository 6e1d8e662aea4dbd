/*
 * User roles valued 0 to 5 with matching Description texts. User is 0, so an unset role reads as
 * User, just as an unset UserType reads as IAM.
 */
using System.ComponentModel;

namespace VelbeMex.Enums
{
    public enum UserRole
    {
        [Description("User")]
        User = 0,

        [Description("Admin")]
        Admin = 1,

        [Description("MetaSuperadmin")]
        MetaSuperadmin = 2,

        [Description("MetaUser")]
        MetaUser = 3,

        [Description("Reseller")]
        Reseller = 4,

        [Description("Installer")]
        Installer = 5,
    }
}
