/*
 * Mutable record of announcement settings: an int id, optional recording and skip values, two
 * flags, and destination and repeat strings.
 */
namespace DataManagerAPI.Databases.FreePBX
{
    public partial class Announcement
    {
        public int AnnouncementId { get; set; }
        public string Description { get; set; }
        public int? RecordingId { get; set; }
        public int? AllowSkip { get; set; }
        public string PostDest { get; set; }
        public bool ReturnIvr { get; set; }
        public bool Noanswer { get; set; }
        public string RepeatMsg { get; set; }
    }
}
