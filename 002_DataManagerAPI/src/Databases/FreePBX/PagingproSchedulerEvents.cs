/*
 * Holds EventNum and PageId strings with Times as a raw byte array.
 */
namespace DataManagerAPI.Databases.FreePBX
{
    public partial class PagingproSchedulerEvents
    {
        public string EventNum { get; set; }
        public string PageId { get; set; }
        public byte[] Times { get; set; }
    }
}
