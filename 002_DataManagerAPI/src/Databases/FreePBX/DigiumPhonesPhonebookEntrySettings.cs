/*
 * Keyword/value setting for a single entry, keyed by both Phonebookid and Phonebookentryid.
 */
namespace DataManagerAPI.Databases.FreePBX
{
    public class DigiumPhonesPhonebookEntrySettings
    {
        public int Phonebookid { get; set; }
        public int Phonebookentryid { get; set; }
        public string Keyword { get; set; }
        public string Val { get; set; }
    }
}
