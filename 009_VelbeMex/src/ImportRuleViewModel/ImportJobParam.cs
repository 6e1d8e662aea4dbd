/*
 * Groups an import job's settings as strings, plus one boolean CustomSetting flag.
 */
namespace VelbeMex.ImportRuleViewModel
{
    public class ImportJobParam
    {
        public string Granularity { get; set; }
        public string AToken { get; set; }
        public bool CustomSetting { get; set; }
        public string DestinationTable { get; set; }
        public string JobFrequencyCron { get; set; }
    }
}
