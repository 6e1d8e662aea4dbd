/*
 * Join row linking a device id to an external line id.
 */
namespace DataManagerAPI.Databases.FreePBX
{
    public class DigiumPhonesDeviceExternallines
    {
        public int Id { get; set; }
        public int Deviceid { get; set; }
        public int Externallineid { get; set; }
    }
}
