/*
 * Setting/value string pair, with the value kept as unparsed text.
 */
namespace DataManagerAPI.Databases.FreePBX
{
    public class Conferencespro
    {
        public string Setting { get; set; }
        public string Value { get; set; }
    }
}
