/*
 * Phonebook record with an integer Id and a name.
 */
namespace DataManagerAPI.Databases.FreePBX
{
    public class DigiumPhonesPhonebooks
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }
}
