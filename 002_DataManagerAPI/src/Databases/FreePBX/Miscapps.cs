/*
 * Holds an integer MiscappsId with Ext, Description and Dest strings.
 */
namespace DataManagerAPI.Databases.FreePBX
{
    public partial class Miscapps
    {
        public int MiscappsId { get; set; }
        public string Ext { get; set; }
        public string Description { get; set; }
        public string Dest { get; set; }
    }
}
