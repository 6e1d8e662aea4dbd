/*
 * Keyword/value setting attached to an external line by Externallineid.
 */
namespace DataManagerAPI.Databases.FreePBX
{
    public class DigiumPhonesExternallineSettings
    {
        public int Externallineid { get; set; }
        public string Keyword { get; set; }
        public string Val { get; set; }
    }
}
