/*
 * Recording agent settings, all held as strings: an identifier, a directory, a resource host and
 * extension, and a file name mask.
 */
namespace DataManagerAPI.Databases.FreePBX
{
    public class CxpanelRecordingAgent
    {
        public string Identifier { get; set; }
        public string Directory { get; set; }
        public string ResourceHost { get; set; }
        public string ResourceExtension { get; set; }
        public string FileNameMask { get; set; }
    }
}
