/*
 * Holds the strings User and Device with a nullable int Certid.
 */
namespace DataManagerAPI.Databases.FreePBX
{
    public class WebrtcClients
    {
        public string User { get; set; }
        public string Device { get; set; }
        public int? Certid { get; set; }
    }
}
