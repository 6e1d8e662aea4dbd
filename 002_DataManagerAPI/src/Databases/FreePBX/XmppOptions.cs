/*
 * Pairs a string Keyword with a string Value, with no logic.
 */
namespace DataManagerAPI.Databases.FreePBX
{
    public class XmppOptions
    {
        public string Keyword { get; set; }
        public string Value { get; set; }
    }
}
