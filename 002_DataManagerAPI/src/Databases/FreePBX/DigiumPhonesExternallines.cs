/*
 * External line with an integer Id and a name.
 */
namespace DataManagerAPI.Databases.FreePBX
{
    public class DigiumPhonesExternallines
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }
}
