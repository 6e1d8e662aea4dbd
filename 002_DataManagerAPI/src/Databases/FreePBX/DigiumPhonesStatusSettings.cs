/*
 * Holds one setting row as an integer Statusid plus Keyword and Val strings.
 */
namespace DataManagerAPI.Databases.FreePBX
{
    public partial class DigiumPhonesStatusSettings
    {
        public int Statusid { get; set; }
        public string Keyword { get; set; }
        public string Val { get; set; }
    }
}
