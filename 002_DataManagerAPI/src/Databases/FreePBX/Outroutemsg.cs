/*
 * Holds one Keyword and Data string pair, and nothing more.
 */
namespace DataManagerAPI.Databases.FreePBX
{
    public partial class Outroutemsg
    {
        public string Keyword { get; set; }
        public string Data { get; set; }
    }
}
