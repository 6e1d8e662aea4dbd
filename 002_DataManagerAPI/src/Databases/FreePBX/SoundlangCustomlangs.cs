/*
 * Holds an int Id with the strings Language and Description, with no behavior.
 */
namespace DataManagerAPI.Databases.FreePBX
{
    public class SoundlangCustomlangs
    {
        public int Id { get; set; }
        public string Language { get; set; }
        public string Description { get; set; }
    }
}
