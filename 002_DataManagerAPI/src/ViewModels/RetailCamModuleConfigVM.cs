/*
 * Module settings hold a list of database connections, JWT settings, module and local server URLs
 * and a Druid section. ActiveDBConnection pairs a target database name with its connection string.
 * The connection list and RetailCamModuleURL start empty rather than null, while DataManagerJwt
 * and Druid stay null until assigned.
 */
using System.Collections.Generic;

namespace DataManagerAPI.ViewModels
{
    public class RetailCamModuleConfigVM
    {
        public List<DBConnectionVM> DatabaseConnectionString { get; set; } = new List<DBConnectionVM>();
        public JwtTokenObject DataManagerJwt { get; set; }
        public string RetailCamModuleURL { get; set; } = "";
        public string Data_Manager_API_Server_Local { get; set; }
        public Druid Druid { get; set; }
    }

    /// <summary>
    /// An entry left unset has DatabaseType 1, empty Metadata and IsEnabled false. DataSource,
    /// UserID, Password and InitialCatalog stay null and MaxPoolSize stays 0.
    /// </summary>
    public class DBConnectionVM
    {
        public string Name { get; set; }
        public int DatabaseType { get; set; } = 1;
        public string Metadata { get; set; } = "";
        public bool IsEnabled { get; set; } = false;
        public string DataSource { get; set; }
        public string UserID { get; set; }
        public string Password { get; set; }
        public int MaxPoolSize { get; set; }
        public string InitialCatalog { get; set; }
    }

    public class ActiveDBConnection
    {
        public string ToConnectDB { get; set; }
        public string ConnectionString { get; set; }
    }

    /// <summary>
    /// The Druid section of Config.json; no caller reads its members yet.
    /// </summary>
    public class Druid
    {
    }
}
