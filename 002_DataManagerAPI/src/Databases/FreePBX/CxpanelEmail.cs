/*
 * Holds an email subject and body as plain strings.
 */
namespace DataManagerAPI.Databases.FreePBX
{
    public class CxpanelEmail
    {
        public string Subject { get; set; }
        public string Body { get; set; }
    }
}
