/*
 * Maps a Keyword string to a Value string, with no logic.
 */
namespace DataManagerAPI.Databases.FreePBX
{
    public class SoundlangSettings
    {
        public string Keyword { get; set; }
        public string Value { get; set; }
    }
}
