/*
 * Holds an integer Id, an integer Statusid link, and a Text string.
 */
namespace DataManagerAPI.Databases.FreePBX
{
    public partial class DigiumPhonesStatusEntries
    {
        public int Id { get; set; }
        public int Statusid { get; set; }
        public string Text { get; set; }
    }
}
