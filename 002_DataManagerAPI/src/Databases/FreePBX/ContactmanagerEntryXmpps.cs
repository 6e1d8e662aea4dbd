/*
 * One Xmpp string per row, tied to its entry by Entryid.
 */
namespace DataManagerAPI.Databases.FreePBX
{
    public class ContactmanagerEntryXmpps
    {
        public int Id { get; set; }
        public int Entryid { get; set; }
        public string Xmpp { get; set; }
    }
}
