/*
 * Maps a string Id to a certificate Cid. Cid and Rekey are nullable, while AutoGenerateCert is a
 * plain bool.
 */
namespace DataManagerAPI.Databases.FreePBX
{
    public class CertmanMapping
    {
        public string Id { get; set; }
        public int? Cid { get; set; }
        public string Verify { get; set; }
        public string Setup { get; set; }
        public int? Rekey { get; set; }
        public bool AutoGenerateCert { get; set; }
    }
}
