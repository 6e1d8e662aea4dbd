/*
 * Pairs an integer Cid with a base name string.
 */
namespace DataManagerAPI.Databases.FreePBX
{
    public class CertmanCsrs
    {
        public int Cid { get; set; }
        public string Basename { get; set; }
    }
}
