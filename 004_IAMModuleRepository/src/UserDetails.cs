/*
 * Carries a settable list of long values, PermissionList, which is null until something assigns
 * it.
 */
using System.Collections.Generic;

namespace IAMModule_Repository
{
    public class UserDetails
    {
        public List<long> PermissionList { get; set; }
    }
}
