/*
 * Links an integer CidlookupId to an extension string and a caller number string.
 */
namespace DataManagerAPI.Databases.FreePBX
{
    public class CidlookupIncoming
    {
        public int CidlookupId { get; set; }
        public string Extension { get; set; }
        public string Cidnum { get; set; }
    }
}
