/*
 * String key/value pair, with the value kept as unparsed text.
 */
namespace DataManagerAPI.Databases.FreePBX
{
    public class Calllimit
    {
        public string Key { get; set; }
        public string Value { get; set; }
    }
}
