/*
 * Links a string Extension and an int ItemId to a string Pref value.
 */
namespace DataManagerAPI.Databases.FreePBX
{
    public class PresencestatePrefs
    {
        public string Extension { get; set; }
        public int ItemId { get; set; }
        public string Pref { get; set; }
    }
}
