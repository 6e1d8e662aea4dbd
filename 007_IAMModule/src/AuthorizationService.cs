/*
 * Maps a numeric user ID to a hard-coded list of numeric permission IDs through one switch in
 * GetUserPermissions, which IdentityService calls with the UserID read from a decoded access
 * token. Several user IDs share one case and so get the same list. Each case adds its IDs one at a
 * time to a list created on that call. An ID that matches no case gets an empty list rather than
 * an error, so callers see no permissions for unknown users.
 */
using System.Collections.Generic;

namespace IAMModule
{
    public class AuthorizationService
    {
        /// <summary>
        /// This method returns list of userwise permission 
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        public List<long> GetUserPermissions(long userId)
        {
            // A new list is built on each call, so a caller may change the result without
            // affecting later calls; no case adds the same ID twice.
            List<long> permissionList = new List<long>();
            // The switch has no default branch, so any userId not listed, including 0 and
            // negatives, adds nothing and the empty list is returned. The int case labels widen to
            // long for the comparison, so userId 35L matches case 35.
            switch (userId)
            {
                // User 1 gets 32 IDs: 1 to 6, then 16 to 41; IDs 7 to 15 and everything above 41
                // are left out.
                case 1: //Super Admin
                    permissionList.Add(1L);
                    permissionList.Add(2L);
                    permissionList.Add(3L);
                    permissionList.Add(4L);
                    permissionList.Add(5L);
                    permissionList.Add(6L);
                    // The jump from 6 to 16 skips IDs 7 to 15 for this case; the run 16 to 41 that
                    // starts here appears in every case.
                    permissionList.Add(16L);
                    permissionList.Add(17L);
                    permissionList.Add(18L);
                    permissionList.Add(19L);
                    permissionList.Add(20L);
                    permissionList.Add(21L);
                    permissionList.Add(22L);
                    permissionList.Add(23L);
                    permissionList.Add(24L);
                    permissionList.Add(25L);
                    permissionList.Add(26L);
                    permissionList.Add(27L);
                    permissionList.Add(28L);
                    permissionList.Add(29L);
                    permissionList.Add(30L);
                    permissionList.Add(31L);
                    permissionList.Add(32L);
                    permissionList.Add(33L);
                    permissionList.Add(34L);
                    permissionList.Add(35L);
                    permissionList.Add(36L);
                    permissionList.Add(37L);
                    permissionList.Add(38L);
                    permissionList.Add(39L);
                    permissionList.Add(40L);
                    permissionList.Add(41L);
                    break;
                // Three user IDs fall through to one shared block, so editing it changes the
                // permissions of all three at once; another ID needs only one more case label
                // here.
                case 48916:
                case 35:
                case 49586://Super Admin
                    permissionList.Add(1L);
                    permissionList.Add(2L);
                    permissionList.Add(3L);
                    permissionList.Add(4L);
                    permissionList.Add(5L);
                    permissionList.Add(6L);
                    // IDs 7 to 15 continue the run from 1, giving this case the unbroken range 1
                    // to 47, the longest contiguous run in the method.
                    permissionList.Add(7L);
                    permissionList.Add(8L);
                    permissionList.Add(9L);
                    permissionList.Add(10L);
                    permissionList.Add(11L);
                    permissionList.Add(12L);
                    permissionList.Add(13L);
                    permissionList.Add(14L);
                    permissionList.Add(15L);
                    permissionList.Add(16L);
                    permissionList.Add(17L);
                    permissionList.Add(18L);
                    permissionList.Add(19L);
                    permissionList.Add(20L);
                    permissionList.Add(21L);
                    permissionList.Add(22L);
                    permissionList.Add(23L);
                    permissionList.Add(24L);
                    permissionList.Add(25L);
                    permissionList.Add(26L);
                    permissionList.Add(27L);
                    permissionList.Add(28L);
                    permissionList.Add(29L);
                    permissionList.Add(30L);
                    permissionList.Add(31L);
                    permissionList.Add(32L);
                    permissionList.Add(33L);
                    permissionList.Add(34L);
                    permissionList.Add(35L);
                    permissionList.Add(36L);
                    permissionList.Add(37L);
                    permissionList.Add(38L);
                    permissionList.Add(39L);
                    permissionList.Add(40L);
                    permissionList.Add(41L);
                    permissionList.Add(42L);
                    permissionList.Add(43L);
                    permissionList.Add(44L);
                    permissionList.Add(45L);
                    permissionList.Add(46L);
                    permissionList.Add(47L);
                    // After 47 the list skips 48 to 54 and resumes at 55, so this case holds 52
                    // IDs: 47 from the first run plus 55 to 59.
                    permissionList.Add(55L);
                    permissionList.Add(56L);
                    permissionList.Add(57L);
                    permissionList.Add(58L);
                    permissionList.Add(59L);
                    break;
                // Eighteen user IDs share this block. It leaves out IDs 1 and 3 and adds 52 and 60
                // before the lower IDs, so the returned list is not in ascending order.
                case 49873://Viewer
                case 47031:
                case 49844:
                case 49845:
                case 49846:
                case 49847:
                case 49848:
                case 49865:
                case 49866:
                case 49867:
                case 49868:
                case 49869:
                case 49870:
                case 50890: //Viewer
                case 50891: //Viewer
                case 51673://Viewer
                case 51848:
                case 50881:
                    // A caller that needs sorted IDs, for example for a binary search, must sort
                    // the result first, since this case yields 52, 2, 60, 4 as its first four
                    // entries.
                    permissionList.Add(52L);
                    permissionList.Add(2L);
                    permissionList.Add(60L);
                    permissionList.Add(4L);
                    permissionList.Add(5L);
                    permissionList.Add(6L);
                    // 7 and 8 are included but 9 to 15 are not, which separates this set from the
                    // case above that carries the full 7 to 15 run.
                    permissionList.Add(7L);
                    permissionList.Add(8L);
                    permissionList.Add(16L);
                    permissionList.Add(17L);
                    permissionList.Add(18L);
                    permissionList.Add(19L);
                    permissionList.Add(20L);
                    permissionList.Add(21L);
                    permissionList.Add(22L);
                    permissionList.Add(23L);
                    permissionList.Add(24L);
                    permissionList.Add(25L);
                    permissionList.Add(26L);
                    permissionList.Add(27L);
                    permissionList.Add(28L);
                    permissionList.Add(29L);
                    permissionList.Add(30L);
                    permissionList.Add(31L);
                    permissionList.Add(32L);
                    permissionList.Add(33L);
                    permissionList.Add(34L);
                    permissionList.Add(35L);
                    permissionList.Add(36L);
                    permissionList.Add(37L);
                    permissionList.Add(38L);
                    permissionList.Add(39L);
                    permissionList.Add(40L);
                    permissionList.Add(41L);
                    permissionList.Add(42L);
                    permissionList.Add(43L);
                    permissionList.Add(44L);
                    permissionList.Add(45L);
                    permissionList.Add(46L);
                    permissionList.Add(47L);
                    // 48 to 51 appear only in this case; with 16 to 47 before them they form the
                    // run 16 to 51, and with 53 below, the case returns 45 IDs.
                    permissionList.Add(48L);
                    permissionList.Add(49L);
                    permissionList.Add(50L);
                    permissionList.Add(51L);
                    permissionList.Add(53L);
                    break;
                // Eight user IDs share this block of 40 permission IDs.
                case 51782:
                case 52194:
                case 51717:
                case 51718:
                case 51555:
                case 52168:
                case 52169:
                case 52170:
                    // Starts at 2, so ID 1 is absent here while 3 is kept.
                    permissionList.Add(2L);
                    permissionList.Add(3L);
                    permissionList.Add(4L);
                    permissionList.Add(5L);
                    permissionList.Add(6L);
                    permissionList.Add(16L);
                    permissionList.Add(17L);
                    permissionList.Add(18L);
                    permissionList.Add(19L);
                    permissionList.Add(20L);
                    permissionList.Add(21L);
                    permissionList.Add(22L);
                    permissionList.Add(23L);
                    permissionList.Add(24L);
                    permissionList.Add(25L);
                    permissionList.Add(26L);
                    permissionList.Add(27L);
                    permissionList.Add(28L);
                    permissionList.Add(29L);
                    permissionList.Add(30L);
                    permissionList.Add(31L);
                    permissionList.Add(32L);
                    permissionList.Add(33L);
                    permissionList.Add(34L);
                    permissionList.Add(35L);
                    permissionList.Add(36L);
                    permissionList.Add(37L);
                    permissionList.Add(38L);
                    permissionList.Add(39L);
                    permissionList.Add(40L);
                    permissionList.Add(41L);
                    permissionList.Add(42L);
                    permissionList.Add(43L);
                    permissionList.Add(44L);
                    permissionList.Add(45L);
                    permissionList.Add(46L);
                    permissionList.Add(47L);
                    // 61 to 63 are added only by this case; they and ID 3 are its only differences
                    // from the next case, which has the same 16 to 47 run.
                    permissionList.Add(61L);
                    permissionList.Add(62L);
                    permissionList.Add(63L);
                    break;
                case 39870:
                case 52297:
                    // Same shape as the case above, except that 3 is left out and 64 to 66 replace
                    // 61 to 63, giving 39 IDs.
                    permissionList.Add(2L);
                    permissionList.Add(4L);
                    permissionList.Add(5L);
                    permissionList.Add(6L);
                    permissionList.Add(16L);
                    permissionList.Add(17L);
                    permissionList.Add(18L);
                    permissionList.Add(19L);
                    permissionList.Add(20L);
                    permissionList.Add(21L);
                    permissionList.Add(22L);
                    permissionList.Add(23L);
                    permissionList.Add(24L);
                    permissionList.Add(25L);
                    permissionList.Add(26L);
                    permissionList.Add(27L);
                    permissionList.Add(28L);
                    permissionList.Add(29L);
                    permissionList.Add(30L);
                    permissionList.Add(31L);
                    permissionList.Add(32L);
                    permissionList.Add(33L);
                    permissionList.Add(34L);
                    permissionList.Add(35L);
                    permissionList.Add(36L);
                    permissionList.Add(37L);
                    permissionList.Add(38L);
                    permissionList.Add(39L);
                    permissionList.Add(40L);
                    permissionList.Add(41L);
                    permissionList.Add(42L);
                    permissionList.Add(43L);
                    permissionList.Add(44L);
                    permissionList.Add(45L);
                    permissionList.Add(46L);
                    permissionList.Add(47L);
                    permissionList.Add(64L);
                    permissionList.Add(65L);
                    permissionList.Add(66L);
                    break;
            }
            // For a matched ID the list holds that case's IDs in the order added; otherwise it is
            // empty, never null.
            return permissionList;
        }
    }
}
