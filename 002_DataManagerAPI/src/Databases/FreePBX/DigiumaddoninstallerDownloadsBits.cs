/*
 * Holds one Bit string per row for a given download id.
 */
namespace DataManagerAPI.Databases.FreePBX
{
    public class DigiumaddoninstallerDownloadsBits
    {
        public int Id { get; set; }
        public string DownloadId { get; set; }
        public string Bit { get; set; }
    }
}
