/*
 * Static helpers that find the working directory, convert a DateTime to Unix seconds, and detect a
 * local-debug marker file.
 */
using System;
using System.IO;

namespace LoggingManagers.Helper
{
    public class Utilities
    {

        public static string ThisProjectRoot()
        {
            string _ThisProjectRoot = "";
            try
            {
                // The trailing backslash is added so callers can append relative Windows-style
                // paths directly.
                _ThisProjectRoot = Directory.GetCurrentDirectory() + @"\";
            }
            catch
            {
                // A fallback that removes every "bin" substring from the path, including
                // occurrences that are not a folder name.
                _ThisProjectRoot = Environment.CurrentDirectory.Replace("bin", "");
            }

            return _ThisProjectRoot;
        }

        public static long ConvertToTimestamp(DateTime value)
        {
            // Fractions of a second are truncated: 1970-01-01 00:01:30.9 gives 90. The value's
            // Kind is ignored, so callers must pass UTC, as LogBase does.
            return (long)(value - new DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalSeconds;
        }
        public static bool IsLocalDebug()
        {
            bool _IsLocalDebug = false;
            try
            {
                // Returns true only if Debug\IsLocalDebug.txt exists under the root. Any exception
                // leaves the result false.
                if (File.Exists(ThisProjectRoot() + (@"Debug\IsLocalDebug.txt")))
                {
                    _IsLocalDebug = true;
                }
            }
            catch
            {
            }
            return _IsLocalDebug;
        }

    }
}
