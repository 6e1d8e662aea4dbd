using System.IO;
using System.Threading.Tasks;
using DataManagerAPI.Helpers;

namespace DataManagerAPI.Service
{
    /// <summary>
    /// Raw data files brought to this server.
    /// </summary>
    public static class FileService
    {
        /// <summary>
        /// Copies the file into the server's upload folder (UploadedFiles under the root) under the destination name,
        /// replacing a file of that name, and gives back its full path.
        /// </summary>
        public static async Task<string> UploadFile(string filePath, string destinationFileName)
        {
            string directory = Utility.Root() + "UploadedFiles" + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(directory);
            string destination = Path.GetFullPath(Path.Combine(directory, destinationFileName));
            using (var source = File.OpenRead(filePath))
            using (var target = File.Create(destination))
            {
                await source.CopyToAsync(target);
            }
            return destination;
        }
    }
}
