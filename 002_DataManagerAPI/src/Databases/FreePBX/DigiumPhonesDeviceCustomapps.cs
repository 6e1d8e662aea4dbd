/*
 * Join row linking a device id to a custom app id.
 */
namespace DataManagerAPI.Databases.FreePBX
{
    public class DigiumPhonesDeviceCustomapps
    {
        public int Id { get; set; }
        public int Deviceid { get; set; }
        public int Customappid { get; set; }
    }
}
