/*
 * Links a display name and a foreign id string to an integer CalllimitId.
 */
namespace DataManagerAPI.Databases.FreePBX
{
    public class CalllimitUsage
    {
        public string Dispname { get; set; }
        public string ForeignId { get; set; }
        public int CalllimitId { get; set; }
    }
}
