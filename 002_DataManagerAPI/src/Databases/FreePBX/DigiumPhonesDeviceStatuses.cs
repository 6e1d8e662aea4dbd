/*
 * Join row linking a device id to a status id.
 */
namespace DataManagerAPI.Databases.FreePBX
{
    public class DigiumPhonesDeviceStatuses
    {
        public int Id { get; set; }
        public int Deviceid { get; set; }
        public int Statusid { get; set; }
    }
}
