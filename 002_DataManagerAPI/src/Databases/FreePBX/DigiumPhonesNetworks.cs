/*
 * Network record with an integer Id and a name.
 */
namespace DataManagerAPI.Databases.FreePBX
{
    public class DigiumPhonesNetworks
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }
}
