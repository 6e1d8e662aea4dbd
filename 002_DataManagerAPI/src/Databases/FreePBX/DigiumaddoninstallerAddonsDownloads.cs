/*
 * Join row linking an addon id string to a download id string.
 */
namespace DataManagerAPI.Databases.FreePBX
{
    public class DigiumaddoninstallerAddonsDownloads
    {
        public int Id { get; set; }
        public string AddonId { get; set; }
        public string DownloadId { get; set; }
    }
}
