/*
 * Module name with its settings stored as a raw byte array, and no Id.
 */
namespace DataManagerAPI.Databases.FreePBX
{
    public class DahdiModules
    {
        public string ModuleName { get; set; }
        public byte[] Settings { get; set; }
    }
}
