/*
 * Phonebook entry: an extension string inside the phonebook given by Phonebookid.
 */
namespace DataManagerAPI.Databases.FreePBX
{
    public class DigiumPhonesPhonebookEntries
    {
        public int Id { get; set; }
        public int Phonebookid { get; set; }
        public string Extension { get; set; }
    }
}
