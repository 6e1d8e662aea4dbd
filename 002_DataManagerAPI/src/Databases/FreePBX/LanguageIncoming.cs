/*
 * Maps an Extension and Cidnum string pair to a Language string.
 */
namespace DataManagerAPI.Databases.FreePBX
{
    public partial class LanguageIncoming
    {
        public string Extension { get; set; }
        public string Cidnum { get; set; }
        public string Language { get; set; }
    }
}
