/*
 * Has the recording agent's fields minus FileNameMask: an identifier, a directory, and a resource
 * host and extension.
 */
namespace DataManagerAPI.Databases.FreePBX
{
    public class CxpanelVoicemailAgent
    {
        public string Identifier { get; set; }
        public string Directory { get; set; }
        public string ResourceHost { get; set; }
        public string ResourceExtension { get; set; }
    }
}
