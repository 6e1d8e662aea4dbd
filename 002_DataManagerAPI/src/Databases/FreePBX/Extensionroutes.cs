/*
 * Pairs an Exten string with an integer RouteId, which defaults to 0 when unset.
 */
namespace DataManagerAPI.Databases.FreePBX
{
    public partial class Extensionroutes
    {
        public string Exten { get; set; }
        public int RouteId { get; set; }
    }
}
