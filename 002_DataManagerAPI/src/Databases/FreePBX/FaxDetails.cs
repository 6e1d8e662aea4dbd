/*
 * Holds one Key and Value string pair, and nothing more.
 */
namespace DataManagerAPI.Databases.FreePBX
{
    public partial class FaxDetails
    {
        public string Key { get; set; }
        public string Value { get; set; }
    }
}
