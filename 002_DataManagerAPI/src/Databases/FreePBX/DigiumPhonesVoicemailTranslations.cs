/*
 * Holds a text row keyed by Locale and Keyword strings, with its Val string.
 */
namespace DataManagerAPI.Databases.FreePBX
{
    public partial class DigiumPhonesVoicemailTranslations
    {
        public string Locale { get; set; }
        public string Keyword { get; set; }
        public string Val { get; set; }
    }
}
