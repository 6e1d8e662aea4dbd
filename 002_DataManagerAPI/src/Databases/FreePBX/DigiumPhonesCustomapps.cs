/*
 * Custom app with an integer Id and a name.
 */
namespace DataManagerAPI.Databases.FreePBX
{
    public class DigiumPhonesCustomapps
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }
}
