/*
 * Walks up from the test binaries to the folder holding DataManagerAPI.csproj and sets the
 * program's config-directory environment variable to the sample config folder beneath it.
 */
using System;
using System.IO;
using DataManagerAPI.Helpers;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DataManagerAPI.Tests
{
    /// <summary>
    /// Points the program at the sample Config.json that ships with it, as the README's start command does.
    /// </summary>
    public static class SampleConfig
    {
        public static readonly string RepositoryRoot = FindRepositoryRoot();
        /// <summary>
        /// Static fields initialise in textual order, so RepositoryRoot is already set here; with
        /// the two lines swapped, Path.Combine would get null and throw.
        /// </summary>
        public static readonly string ConfigDir = Path.Combine(RepositoryRoot, "002_DataManagerAPI", "RetailCamModulesConfig");

        static SampleConfig()
        {
            Environment.SetEnvironmentVariable(Utility.ConfigDirSetting, ConfigDir);
        }

        public static void Use()
        {
            Environment.SetEnvironmentVariable(Utility.ConfigDirSetting, ConfigDir);
        }

        private static string FindRepositoryRoot()
        {
            var dir = new DirectoryInfo(AppContext.BaseDirectory);
            // A null dir means the filesystem root was passed without a match, which the return
            // line turns into an exception.
            while (dir != null && !File.Exists(Path.Combine(dir.FullName, "DataManagerAPI.csproj")))
            {
                dir = dir.Parent;
            }
            return dir?.FullName ?? throw new InvalidOperationException("DataManagerAPI.csproj not found above the test folder");
        }
    }
}
