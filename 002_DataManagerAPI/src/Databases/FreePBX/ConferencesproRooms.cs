/*
 * Three string fields that link a room to a user and an Ivr.
 */
namespace DataManagerAPI.Databases.FreePBX
{
    public class ConferencesproRooms
    {
        public string Room { get; set; }
        public string User { get; set; }
        public string Ivr { get; set; }
    }
}
