/*
 * Join row linking a device id to a ringtone id.
 */
namespace DataManagerAPI.Databases.FreePBX
{
    public class DigiumPhonesDeviceRingtones
    {
        public int Id { get; set; }
        public int Deviceid { get; set; }
        public int Ringtoneid { get; set; }
    }
}
