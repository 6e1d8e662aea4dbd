/*
 * Pairs an integer Queueid with an integer Deviceid and a Permission string.
 */
namespace DataManagerAPI.Databases.FreePBX
{
    public partial class DigiumPhonesQueues
    {
        public int Queueid { get; set; }
        public int Deviceid { get; set; }
        public string Permission { get; set; }
    }
}
