/*
 * Holds three strings (User, Username and Password), with no logic or checks.
 */
namespace DataManagerAPI.Databases.FreePBX
{
    public class XmppUsers
    {
        public string User { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
    }
}
