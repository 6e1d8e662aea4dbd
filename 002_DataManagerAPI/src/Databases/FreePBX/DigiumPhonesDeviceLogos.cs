/*
 * Join row linking a device id to a logo id.
 */
namespace DataManagerAPI.Databases.FreePBX
{
    public class DigiumPhonesDeviceLogos
    {
        public int Id { get; set; }
        public int Deviceid { get; set; }
        public int Logoid { get; set; }
    }
}
