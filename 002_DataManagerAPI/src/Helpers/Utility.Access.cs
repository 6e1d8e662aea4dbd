using System.Collections.Generic;
using System.Linq;
using DataManagerAPI.Databases.RetailCamControlPanel;
using DataManagerAPI.ViewModels;

namespace DataManagerAPI.Helpers
{
    public static partial class Utility
    {
        /// <summary>
        /// The branches the caller's user may reach (its FfuserAccesses rows); callers also hold them to the caller's company.
        /// </summary>
        public static List<long> AccessibleBranchIds(AccessToken DecryptedAccessToken)
        {
            using (RetailCamControlPanelContext context = new RetailCamControlPanelContext())
            {
                return context.FfuserAccesses.Where(w => w.UserId == DecryptedAccessToken.UserID).Select(s => s.BranchId).ToList();
            }
        }

        /// <summary>
        /// The texts joined with the separator, e.g. "A1,B2".
        /// </summary>
        public static string GetJoinString(this IEnumerable<string> values, string separator)
        {
            return string.Join(separator, values);
        }
    }
}
