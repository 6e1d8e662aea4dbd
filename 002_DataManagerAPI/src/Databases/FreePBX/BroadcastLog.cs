/*
 * Data holder for one broadcast log entry, linked to a campaign through CampaignId and also
 * carrying CampaignName as its own text.
 */
namespace DataManagerAPI.Databases.FreePBX
{
    public class BroadcastLog
    {
        public int Id { get; set; }
        public string Callid { get; set; }
        public int CampaignId { get; set; }
        public string CampaignName { get; set; }
        public string Callee { get; set; }
        public byte InitiatedDial { get; set; }
        public byte Answer { get; set; }
        public string DeliveredTo { get; set; }
        public string Uniqueid { get; set; }
        /// <summary>
        /// Attempt is a nullable byte, so it tops out at 255 and may be null.
        /// </summary>
        public byte? Attempt { get; set; }
        public string Dialednum { get; set; }
        public string Dialedname { get; set; }
    }
}
