/*
 * Keyword/value setting attached to a device by Deviceid, with no Id of its own.
 */
namespace DataManagerAPI.Databases.FreePBX
{
    public class DigiumPhonesDeviceSettings
    {
        public int Deviceid { get; set; }
        public string Keyword { get; set; }
        public string Val { get; set; }
    }
}
