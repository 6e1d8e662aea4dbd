/*
 * Keyword/value setting keyed by an integer Extension number.
 */
namespace DataManagerAPI.Databases.FreePBX
{
    public class DigiumPhonesExtensionSettings
    {
        public int Extension { get; set; }
        public string Keyword { get; set; }
        public string Val { get; set; }
    }
}
