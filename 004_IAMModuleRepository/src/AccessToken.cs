/*
 * Holds one settable long value, the user ID, and nothing else.
 */
namespace IAMModule_Repository
{
    public class AccessToken
    {
        public long UserID { get; set; }
    }
}
