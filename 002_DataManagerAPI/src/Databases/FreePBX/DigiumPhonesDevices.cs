/*
 * Device record made of an integer Id and a name.
 */
namespace DataManagerAPI.Databases.FreePBX
{
    public class DigiumPhonesDevices
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }
}
