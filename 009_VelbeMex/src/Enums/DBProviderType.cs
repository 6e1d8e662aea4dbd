/*
 * Database and query client kinds valued 0 to 7. MsSQLServer is 0, so it is the default. Several
 * Description texts differ from the member names, for example SQLLite shown as "SQLite".
 */
using System.ComponentModel;

namespace VelbeMex.Enums
{
    public enum DBProviderType
    {
        [Description("MSSqlServer")]
        MsSQLServer = 0,

        [Description("MySql")]
        MySQL = 1,

        [Description("SQLite")]
        SQLLite = 2,

        [Description("Postgres")]
        PostgreSQL = 3,

        [Description("PrestoClient")]
        Presto = 4,

        [Description("DorisClient")]
        Doris = 5,

        [Description("Cube")]
        Cube = 6,

        [Description("MariaDB")]
        MariaDB = 7
    }
}
