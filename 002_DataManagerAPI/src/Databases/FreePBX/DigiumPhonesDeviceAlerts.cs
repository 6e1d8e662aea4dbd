/*
 * Join row linking a device id to an alert id.
 */
namespace DataManagerAPI.Databases.FreePBX
{
    public class DigiumPhonesDeviceAlerts
    {
        public int Id { get; set; }
        public int Deviceid { get; set; }
        public int Alertid { get; set; }
    }
}
