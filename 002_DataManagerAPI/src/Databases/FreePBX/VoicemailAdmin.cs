/*
 * Pairs a string Variable with a string Value, with no logic.
 */
namespace DataManagerAPI.Databases.FreePBX
{
    public class VoicemailAdmin
    {
        public string Variable { get; set; }
        public string Value { get; set; }
    }
}
