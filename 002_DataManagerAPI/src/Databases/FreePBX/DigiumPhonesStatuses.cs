/*
 * Holds an integer Id with a Name string, and nothing more.
 */
namespace DataManagerAPI.Databases.FreePBX
{
    public partial class DigiumPhonesStatuses
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }
}
