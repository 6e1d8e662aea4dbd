/*
 * One email string per row, tied to its entry by Entryid.
 */
namespace DataManagerAPI.Databases.FreePBX
{
    public class ContactmanagerEntryEmails
    {
        public int Id { get; set; }
        public int Entryid { get; set; }
        public string Email { get; set; }
    }
}
