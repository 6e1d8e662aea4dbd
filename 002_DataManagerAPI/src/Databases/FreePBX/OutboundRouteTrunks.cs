/*
 * Links a RouteId to a TrunkId with an integer Seq, all non-nullable ints.
 */
namespace DataManagerAPI.Databases.FreePBX
{
    public partial class OutboundRouteTrunks
    {
        public int RouteId { get; set; }
        public int TrunkId { get; set; }
        public int Seq { get; set; }
    }
}
