/*
 * Integer join row that points an entry id at a number id.
 */
namespace DataManagerAPI.Databases.FreePBX
{
    public class ContactmanagerEntrySpeeddials
    {
        public int Id { get; set; }
        public int Entryid { get; set; }
        public int Numberid { get; set; }
    }
}
