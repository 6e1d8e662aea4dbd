namespace DataManagerAPI.Service
{
    /// <summary>
    /// The file-system store the API and Areas controllers build at start; they call nothing on it yet.
    /// </summary>
    public class FileSystemDatabaseService
    {
        public FileSystemDatabaseService()
        {
        }
    }
}
