/*
 * Custom extension string with free-text description and notes.
 */
namespace DataManagerAPI.Databases.FreePBX
{
    public class CustomExtensions
    {
        public string CustomExten { get; set; }
        public string Description { get; set; }
        public string Notes { get; set; }
    }
}
