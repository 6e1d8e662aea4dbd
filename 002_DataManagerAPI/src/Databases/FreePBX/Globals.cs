/*
 * Holds one Variable name and its Value, both strings.
 */
namespace DataManagerAPI.Databases.FreePBX
{
    public partial class Globals
    {
        public string Variable { get; set; }
        public string Value { get; set; }
    }
}
