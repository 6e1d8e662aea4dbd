/*
 * Groups two integer limits with a sender email string.
 */
namespace DataManagerAPI.Databases.FreePBX
{
    public class BroadcastSettings
    {
        public int ConcurrentCalls { get; set; }
        public int MaximumRetry { get; set; }
        public string FromEmail { get; set; }
    }
}
