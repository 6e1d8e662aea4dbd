/*
 * Builds a connection string for a named database entry in the module configuration file. The file
 * is read on every call. The first enabled entry with a matching name and a non-empty server,
 * user, password and catalog is chosen, and its DatabaseType picks one of two string formats. An
 * empty string comes back when no entry qualifies, the type is neither SQL nor MYSQL, or loading
 * throws.
 */
using System;
using Microsoft.Data.SqlClient;
using DataManagerAPI.Helpers;
using DataManagerAPI.ViewModels;

namespace DataManagerAPI.Databases
{
    public class DBConnection
    {

        /// <summary>
        /// ToConnectDB is compared to each entry's Name with ordinary string equality, so the match
        /// is case-sensitive.
        /// </summary>
        public static string Connect(string ToConnectDB)
        {
            string connection = "";

            try
            {
                var initDbConfig = new RetailCamModuleConfigVM();
                var convertObj = new Utility.ConvertFileContentToObjects<RetailCamModuleConfigVM>();

                if (Utility.IsLocalDebug())
                {
                    initDbConfig = convertObj.MapContentToObject(@"C:\RetailCamModulesConfig\Config.json");
                }
                else
                {
                    //Load path
                    initDbConfig = convertObj.MapContentToObject(Utility.RetailCamModulesConfigDirPath() + "Config.json");

                }

                // Find returns the first qualifying entry in list order. With duplicate names, a
                // later entry is used only when earlier ones fail the checks. If the config or its
                // list is null, the exception is caught below and "" is returned.
                var mysqlDBConfig = initDbConfig.DatabaseConnectionString.Find(f => f.Name == ToConnectDB && f.IsEnabled == true &&
                                                                f.DataSource != "" && f.DataSource != null &&
                                                                f.UserID != "" && f.UserID != null &&
                                                                f.Password != "" && f.Password != null &&
                                                                f.InitialCatalog != "" && f.InitialCatalog != null);
                if (mysqlDBConfig != null)
                {
                    if (mysqlDBConfig.DatabaseType == (int)DatabaseType.SQL)
                    {
                        SqlConnectionStringBuilder manMYSQLBuilder = new SqlConnectionStringBuilder();
                        manMYSQLBuilder.DataSource = mysqlDBConfig.DataSource;
                        manMYSQLBuilder.InitialCatalog = mysqlDBConfig.InitialCatalog;
                        manMYSQLBuilder.UserID = mysqlDBConfig.UserID;
                        manMYSQLBuilder.Password = mysqlDBConfig.Password;

                        // The connect timeout is set to 600 seconds for SQL entries only.
                        manMYSQLBuilder.ConnectTimeout = 600;

                        //Amend for performance tuning of connection pooling
                        if (mysqlDBConfig.MaxPoolSize != 0)
                        {
                            // A MaxPoolSize of 0 keeps the builder's default pool size.
                            manMYSQLBuilder.MaxPoolSize = mysqlDBConfig.MaxPoolSize;
                        }

                        if (string.IsNullOrEmpty(mysqlDBConfig.Metadata))
                        {
                            // The builder's key names are rewritten: "Data Source=h;Initial
                            // Catalog=d;..." becomes "Server=h;Database=d;...".
                            connection = manMYSQLBuilder.ConnectionString.Replace("Data Source", "Server").Replace("Initial Catalog", "Database");
                        }
                        else
                        {
                            connection = manMYSQLBuilder.ConnectionString.Replace("Data Source", "Server").Replace("Initial Catalog", "Database");
                        }

                    }
                    else if (mysqlDBConfig.DatabaseType == (int)DatabaseType.MYSQL)
                    {
                        // Uses the same builder, then renames all four keys, so the result reads
                        // like Server=h;Database=d;Uid=u;Pwd=p. No timeout or pool size is set on
                        // this path.
                        SqlConnectionStringBuilder manMYSQLBuilder = new SqlConnectionStringBuilder();
                        manMYSQLBuilder.DataSource = mysqlDBConfig.DataSource;
                        manMYSQLBuilder.InitialCatalog = mysqlDBConfig.InitialCatalog;
                        manMYSQLBuilder.UserID = mysqlDBConfig.UserID;
                        manMYSQLBuilder.Password = mysqlDBConfig.Password;

                        connection = manMYSQLBuilder.ConnectionString.Replace("Data Source", "Server").Replace("Initial Catalog", "Database").Replace("User ID", "Uid").Replace("Password", "Pwd");
                    }
                }
                
            }
            catch (Exception ex)
            {
                // Only the word "catch" reaches the console, and the method then returns the empty
                // connection string.
                var exDetails = ex.GetExceptionDetails();
                Console.WriteLine("catch");
            }

            return connection;
        }

        



    }
}
