/*
 * Variable/value string pair with an integer Id.
 */
namespace DataManagerAPI.Databases.FreePBX
{
    public class DigiumaddoninstallerSystem
    {
        public int Id { get; set; }
        public string Variable { get; set; }
        public string Value { get; set; }
    }
}
