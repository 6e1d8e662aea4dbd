using System.IO;

namespace DataManagerAPI.Helpers
{
    /// <summary>
    /// Utility: the folder of generated files, logs named by folder and file, and lenient text conversions.
    /// </summary>
    public static partial class Utility
    {
        /// <summary>
        /// The folder under Root() that holds the files the program writes (import logs, imported-data lists).
        /// </summary>
        public static string GeneratedFilePath()
        {
            return Root() + "GeneratedFiles" + Path.DirectorySeparatorChar;
        }

        /// <summary>
        /// Appends the content to the log file in the folder.
        /// </summary>
        public static void WriteLogs(string content, string folder, string fileName)
        {
            WriteLogs(content, folder, fileName, true);
        }

        /// <summary>
        /// GETs the route at the address of the Config.json setting and reads the JSON answer into T (default when the
        /// setting is empty or the call fails).
        /// </summary>
        public static T GetConfigFromCentralServer<T>(string urlSetting, string route)
        {
            string baseUrl = GetThisServerDataManagerHostAddress(urlSetting);
            if (string.IsNullOrEmpty(baseUrl))
            {
                return default;
            }
            try
            {
                return GetModelFromAPICall<T>(baseUrl.TrimEnd('/') + "/" + route);
            }
            catch (System.Exception)
            {
                return default;
            }
        }

        /// <summary>
        /// "True"/"False" (any case) as a bool; any other text gives false.
        /// </summary>
        public static bool ConvertToBoolean(string value)
        {
            return bool.TryParse(value, out bool result) && result;
        }

        /// <summary>
        /// A whole number text as a long; any other text gives 0.
        /// </summary>
        public static long ConvertToInt64(string value)
        {
            return long.TryParse(value, out long result) ? result : 0;
        }
    }
}
