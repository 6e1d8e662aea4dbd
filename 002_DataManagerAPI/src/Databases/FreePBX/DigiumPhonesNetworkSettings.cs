/*
 * Keyword/value setting attached to a network by Networkid.
 */
namespace DataManagerAPI.Databases.FreePBX
{
    public class DigiumPhonesNetworkSettings
    {
        public int Networkid { get; set; }
        public string Keyword { get; set; }
        public string Val { get; set; }
    }
}
