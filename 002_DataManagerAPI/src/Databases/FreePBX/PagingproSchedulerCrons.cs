/*
 * Holds PageId and CronName strings with a Time that may be null.
 */
namespace DataManagerAPI.Databases.FreePBX
{
    public partial class PagingproSchedulerCrons
    {
        public string PageId { get; set; }
        public string CronName { get; set; }
        public int? Time { get; set; }
    }
}
