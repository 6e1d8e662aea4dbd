/*
 * Holds an int Id with the strings Name and Path, with no logic.
 */
namespace DataManagerAPI.Databases.FreePBX
{
    public class Ttsengines
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Path { get; set; }
    }
}
