/*
 * Payload for starting an app for a company on a server: a git repository URL, name parts, a
 * database connection string and URLs for the modules and services listed below. Every field is a
 * string with no default, so any field left unset is null.
 */
namespace VelbeMex.ViewModel
{
    public class StartAppPayload
    {
        public string ServerGuid { get; set; }
        public long CompanyId { get; set; }
        public string GitRepositoryUrl { get; set; }
        public string AppNamePrefix { get; set; }
        public string AppName { get; set; }
        public string DataManUrl { get; set; }
        public string MariaDBConnection { get; set; }
        public string LoggingModuleUrl { get; set; }
        public string MessageModuleUrl { get; set; }
        public string CentralServerControlUrl { get; set; }
        public string ImportModuleUrl { get; set; }
        public string TagModuleUrl { get; set; }
        public string CubeJSUrl { get; set; }
        public string ShortName { get; set; }
        public string STAUrl { get; set; }
    }
}
