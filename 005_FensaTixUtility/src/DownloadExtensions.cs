using System;
using System.IO;
using RestSharp;
using ResponseVM = DataManagerAPI.ViewModels.ResponseVM;

namespace FensaTix.Utility
{
    /// <summary>
    /// Fetching a file named by its http address, as FensaTix files import it (namespace FensaTix.Utility).
    /// </summary>
    public static class DownloadExtensions
    {
        /// <summary>
        /// GETs the file into a new folder under the temporary folder, keeping its name. On success the local path is
        /// given back in ErrorMessage (where the callers read it); a file the server does not give is not successful.
        /// </summary>
        public static ResponseVM DownloadFileIfExists(this string url)
        {
            try
            {
                IRestResponse response = new RestClient(url).Execute(new RestRequest(Method.GET));
                if (!response.IsSuccessful)
                {
                    return ResponseVM.CreateFail($"{url}: {(int)response.StatusCode} {response.ErrorMessage}");
                }
                string name = Path.GetFileName(new Uri(url).LocalPath);
                string folder = Path.Combine(Path.GetTempPath(), "DownloadedFiles", Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(folder);
                string path = Path.Combine(folder, string.IsNullOrEmpty(name) ? "download" : name);
                File.WriteAllBytes(path, response.RawBytes ?? new byte[0]);
                return new ResponseVM { IsSuccessful = true, ErrorMessage = path };
            }
            catch (Exception ex)
            {
                return ResponseVM.CreateFail(ex.Message);
            }
        }
    }
}
