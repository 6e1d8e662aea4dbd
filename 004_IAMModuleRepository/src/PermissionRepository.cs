/*
 * Offers one public method, GetWhere, which takes no arguments and returns nothing.
 */
namespace IAMModule_Repository
{
    public class PermissionRepository
    {
        public void GetWhere()
        {

        }
    }
}
