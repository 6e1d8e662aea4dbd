/*
 * Join row linking a device id to a network id.
 */
namespace DataManagerAPI.Databases.FreePBX
{
    public class DigiumPhonesDeviceNetworks
    {
        public int Id { get; set; }
        public int Deviceid { get; set; }
        public int Networkid { get; set; }
    }
}
