/*
 * Mutable record of a Key and Value string pair under an int Id.
 */
namespace DataManagerAPI.Databases.FreePBX
{
    public partial class AreminderSettings
    {
        public int Id { get; set; }
        public string Key { get; set; }
        public string Value { get; set; }
    }
}
