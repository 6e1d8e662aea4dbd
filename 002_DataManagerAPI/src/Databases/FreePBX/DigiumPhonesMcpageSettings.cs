/*
 * Keyword/value setting attached to an Mcpageid.
 */
namespace DataManagerAPI.Databases.FreePBX
{
    public class DigiumPhonesMcpageSettings
    {
        public int Mcpageid { get; set; }
        public string Keyword { get; set; }
        public string Val { get; set; }
    }
}
