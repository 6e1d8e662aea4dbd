/*
 * Holds a string Session with the nullable ints Uid and Time, so both may be null.
 */
namespace DataManagerAPI.Databases.FreePBX
{
    public class UcpSessions
    {
        public string Session { get; set; }
        public int? Uid { get; set; }
        public string Address { get; set; }
        public int? Time { get; set; }
        public string Socketid { get; set; }
    }
}
