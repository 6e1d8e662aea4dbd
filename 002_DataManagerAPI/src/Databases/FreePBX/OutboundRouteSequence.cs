/*
 * Pairs an integer RouteId with an integer Seq, both defaulting to 0.
 */
namespace DataManagerAPI.Databases.FreePBX
{
    public partial class OutboundRouteSequence
    {
        public int RouteId { get; set; }
        public int Seq { get; set; }
    }
}
