using System;
using System.Diagnostics;
using System.IO;
using DataManagerAPI.ViewModels;
using Newtonsoft.Json;

namespace DataManagerAPI.Helpers
{
    /// <summary>
    /// Runs a Python script of the code folder (CodeInjectionParentPath's "Python") with the python3 of
    /// PythonProgramPath, and reads the JSON response file the script writes.
    /// </summary>
    public static class PythonUtillity
    {
        /// <summary>
        /// Runs python with the arguments (the script name first) from the scripts' folder. Unless it is to run in the
        /// background, waits for it and gives back the response file's {IsSuccessful, Message}; a run that writes no
        /// response file fails with what the script wrote to its error output.
        /// </summary>
        public static ResponseVM RunScript(string arguments, string responseFilePath, bool runInBackground)
        {
            var response = new ResponseVM();
            var psi = new ProcessStartInfo
            {
                FileName = Utility.PythonProgramPath("python3"),
                Arguments = arguments,
                WorkingDirectory = Utility.CodeInjectionParentPath + "Python",
                UseShellExecute = false,
                CreateNoWindow = true,
                RedirectStandardOutput = !runInBackground,
                RedirectStandardError = !runInBackground
            };
            using (var process = Process.Start(psi))
            {
                if (runInBackground)
                {
                    response.IsSuccessful = true;
                    response.Message = "Process started";
                    return response;
                }
                process.StandardOutput.ReadToEnd();
                string errors = process.StandardError.ReadToEnd();
                process.WaitForExit();
                if (!File.Exists(responseFilePath))
                {
                    response.IsSuccessful = false;
                    response.Message = errors.IsNullOrEmpty() ? "No response file: " + responseFilePath : errors;
                    return response;
                }
            }
            var fileResponse = JsonConvert.DeserializeObject<ResponseVM>(File.ReadAllText(responseFilePath));
            response.IsSuccessful = fileResponse.IsSuccessful;
            response.Message = fileResponse.Message;
            return response;
        }
    }
}
