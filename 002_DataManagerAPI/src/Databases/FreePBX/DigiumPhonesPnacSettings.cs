/*
 * Holds one setting row as an integer Pnacid plus Keyword and Val strings.
 */
namespace DataManagerAPI.Databases.FreePBX
{
    public partial class DigiumPhonesPnacSettings
    {
        public int Pnacid { get; set; }
        public string Keyword { get; set; }
        public string Val { get; set; }
    }
}
