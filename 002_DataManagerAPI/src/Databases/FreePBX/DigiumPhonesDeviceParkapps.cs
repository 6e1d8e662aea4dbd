/*
 * Links a device id to a Category string rather than to an integer id.
 */
namespace DataManagerAPI.Databases.FreePBX
{
    public class DigiumPhonesDeviceParkapps
    {
        public int Id { get; set; }
        public int Deviceid { get; set; }
        public string Category { get; set; }
    }
}
