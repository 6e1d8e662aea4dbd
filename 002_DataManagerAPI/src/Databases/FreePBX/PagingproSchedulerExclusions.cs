/*
 * Holds a PageId, a nullable Time and a Comment string.
 */
namespace DataManagerAPI.Databases.FreePBX
{
    public partial class PagingproSchedulerExclusions
    {
        public string PageId { get; set; }
        public int? Time { get; set; }
        public string Comment { get; set; }
    }
}
