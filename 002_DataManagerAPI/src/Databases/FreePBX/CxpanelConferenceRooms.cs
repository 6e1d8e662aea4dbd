/*
 * Pairs an integer CxpanelConferenceRoomId with a string ConferenceRoomId, a display name and an
 * int AddConferenceRoom value.
 */
namespace DataManagerAPI.Databases.FreePBX
{
    public class CxpanelConferenceRooms
    {
        public int CxpanelConferenceRoomId { get; set; }
        public string ConferenceRoomId { get; set; }
        public string DisplayName { get; set; }
        public int AddConferenceRoom { get; set; }
    }
}
