/*
 * Mutable record of a code string with int expiry and access values, raw byte scopes, and an
 * optional Uid.
 */
namespace DataManagerAPI.Databases.FreePBX
{
    public partial class ApiAuthCodes
    {
        public string Code { get; set; }
        public int Aid { get; set; }
        public int Expiry { get; set; }
        public byte[] Scopes { get; set; }
        public int? Uid { get; set; }
        public string IpAddress { get; set; }
        public int LastAccessed { get; set; }
    }
}
