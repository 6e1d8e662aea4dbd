/*
 * Holds a PageId with nullable Starttime and Endtime; this class does not check their order.
 */
namespace DataManagerAPI.Databases.FreePBX
{
    public partial class PagingproSchedulerRange
    {
        public string PageId { get; set; }
        public int? Starttime { get; set; }
        public int? Endtime { get; set; }
    }
}
