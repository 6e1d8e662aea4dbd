/*
 * Assigns an extension string to a device through Deviceid.
 */
namespace DataManagerAPI.Databases.FreePBX
{
    public class DigiumPhonesLines
    {
        public int Id { get; set; }
        public int Deviceid { get; set; }
        public string Extension { get; set; }
    }
}
