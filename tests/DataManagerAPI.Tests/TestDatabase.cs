using MySql.Data.MySqlClient;

namespace DataManagerAPI.Tests
{
    /// <summary>
    /// Runs a statement on the sample MariaDB, its values as parameters.
    /// </summary>
    internal static class TestDatabase
    {
        /// <summary>
        /// Runs the statement on a database of the sample server.
        /// </summary>
        public static void Sql(string database, string sql, params (string Name, object Value)[] parameters)
        {
            Run($"Server=127.0.0.1;Database={database};Uid=dbuser;Pwd=DataManager-Sample-1", sql, parameters);
        }

        public static void Run(string connectionString, string sql, params (string Name, object Value)[] parameters)
        {
            using var connection = new MySqlConnection(connectionString);
            connection.Open();
            using var command = new MySqlCommand(sql, connection);
            foreach (var (name, value) in parameters)
            {
                command.Parameters.AddWithValue(name, value);
            }
            command.ExecuteNonQuery();
        }
    }
}
