/*
 * Holds a pair of mutable strings, Variable and Value, as a record.
 */
namespace DataManagerAPI.Databases.FreePBX
{
    public partial class Admin
    {
        public string Variable { get; set; }
        public string Value { get; set; }
    }
}
