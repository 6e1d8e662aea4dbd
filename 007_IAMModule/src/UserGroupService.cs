/*
 * Switches on the user ID, but every branch, default included, only breaks, so the method changes
 * nothing and returns nothing.
 */
namespace IAMModule
{
    public class UserGroupService
    {
        public void GetUserGroups(long userId)
        {
            switch (userId)
            {
                case 1: //Super Admin
                    break;
                case 2: //Super Admin
                    break;
                default:
                    break;
            }
        }
    }
}
