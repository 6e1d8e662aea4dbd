/*
 * Four plain string fields that tie an extension and a caller number to a Callrecording value.
 */
namespace DataManagerAPI.Databases.FreePBX
{
    public class CallrecordingModule
    {
        public string Extension { get; set; }
        public string Cidnum { get; set; }
        public string Callrecording { get; set; }
        public string Display { get; set; }
    }
}
