/*
 * Pairs a Route string with a PageId string.
 */
namespace DataManagerAPI.Databases.FreePBX
{
    public partial class PagingCoreRouting
    {
        public string Route { get; set; }
        public string PageId { get; set; }
    }
}
