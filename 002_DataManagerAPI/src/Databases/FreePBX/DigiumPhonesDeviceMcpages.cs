/*
 * Join row linking a device id to an Mcpageid.
 */
namespace DataManagerAPI.Databases.FreePBX
{
    public class DigiumPhonesDeviceMcpages
    {
        public int Id { get; set; }
        public int Deviceid { get; set; }
        public int Mcpageid { get; set; }
    }
}
