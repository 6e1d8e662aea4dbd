/*
 * Holds an integer LanguageId with LangCode, Description and Dest strings.
 */
namespace DataManagerAPI.Databases.FreePBX
{
    public partial class Languages
    {
        public int LanguageId { get; set; }
        public string LangCode { get; set; }
        public string Description { get; set; }
        public string Dest { get; set; }
    }
}
