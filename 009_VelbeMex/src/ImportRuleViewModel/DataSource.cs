/*
 * Pairs a source type string with a configuration held as an untyped object.
 */
namespace VelbeMex.ImportRuleViewModel
{
    public class DataSource
    {
        public string Type { get; set; }
        public object Configuration { get; set; }
    }
}
