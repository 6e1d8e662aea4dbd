/*
 * Holds one AstVersion string per row for a given download id.
 */
namespace DataManagerAPI.Databases.FreePBX
{
    public class DigiumaddoninstallerDownloadsAstVersions
    {
        public int Id { get; set; }
        public string DownloadId { get; set; }
        public string AstVersion { get; set; }
    }
}
