using HelperUtility = DataManagerAPI.Helpers.Utility;

namespace FensaTix.Utility
{
    public static partial class TORTELIOUtility
    {
        /// <summary>
        /// The logging module posting to the logging service at Config.json's LoggingModuleAPIUrl.
        /// </summary>
        public static LoggingModule LoggingModule => new LoggingModule(HelperUtility.GetThisServerDataManagerHostAddress("LoggingModuleAPIUrl").TrimEnd('/') + "/");
    }
}
