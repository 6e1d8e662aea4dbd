/*
 * One website string per row, tied to its entry by Entryid.
 */
namespace DataManagerAPI.Databases.FreePBX
{
    public class ContactmanagerEntryWebsites
    {
        public int Id { get; set; }
        public int Entryid { get; set; }
        public string Website { get; set; }
    }
}
