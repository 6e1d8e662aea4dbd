/*
 * Pairs an int UsermanId and a string InteractionId with an Archived bool and the strings Topic
 * and Notification.
 */
namespace DataManagerAPI.Databases.FreePBX
{
    public class ZuluInteractionsInteractionStates
    {
        public int UsermanId { get; set; }
        public string InteractionId { get; set; }
        public bool Archived { get; set; }
        public string Topic { get; set; }
        public string Notification { get; set; }
    }
}
