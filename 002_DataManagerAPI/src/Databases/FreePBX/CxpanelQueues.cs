/*
 * Has the same shape as the conference room record, applied to queues: an integer id, a string
 * QueueId, a display name and an AddQueue int.
 */
namespace DataManagerAPI.Databases.FreePBX
{
    public class CxpanelQueues
    {
        public int CxpanelQueueId { get; set; }
        public string QueueId { get; set; }
        public string DisplayName { get; set; }
        public int AddQueue { get; set; }
    }
}
