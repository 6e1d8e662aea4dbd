/*
 * Join row linking a device id to a phonebook id.
 */
namespace DataManagerAPI.Databases.FreePBX
{
    public class DigiumPhonesDevicePhonebooks
    {
        public int Id { get; set; }
        public int Deviceid { get; set; }
        public int Phonebookid { get; set; }
    }
}
