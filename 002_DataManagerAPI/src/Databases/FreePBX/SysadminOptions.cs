/*
 * Holds a Key and Value pair of strings, with no logic.
 */
namespace DataManagerAPI.Databases.FreePBX
{
    public class SysadminOptions
    {
        public string Key { get; set; }
        public string Value { get; set; }
    }
}
