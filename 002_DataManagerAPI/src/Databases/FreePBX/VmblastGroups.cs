/*
 * Pairs a long Grpnum, the same type as in Vmblast, with a string Ext.
 */
namespace DataManagerAPI.Databases.FreePBX
{
    public class VmblastGroups
    {
        public long Grpnum { get; set; }
        public string Ext { get; set; }
    }
}
