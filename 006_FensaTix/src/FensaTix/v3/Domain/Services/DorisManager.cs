/*
 * Inserts rows from a JSON request into a Doris table over a MySQL connection, as one multi-row
 * INSERT. The body must be a JObject holding "TableName" and a non-empty "Data" array of objects.
 * Column names come from the first row, and every cell is sent as a string parameter.
 */
using System;
using System.Data.SqlClient;
using System.Linq;
using System.Net.Http;
using System.Text;
using FensaTix.Database;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using DBConnection = DataManagerAPI.Databases.DBConnection;

namespace FensaTix.v3.Domain.Services
{
    public class DorisManager
    {
        public void InsertDataIntoDoris(Object requestBody)
        {
            var connectionStr = DBConnection.Connect("DorisClient");

            // A body that is not a JObject leaves this null, and the lookups below throw outside
            // the try block.
            JObject requestObj = requestBody as JObject;

            string tableName = (string)requestObj["TableName"];
            JArray requestData = (JArray)requestObj["Data"];

            try
            {
                using var conn = new MySqlConnection(connectionStr);
                conn.Open();

                using var cmd = conn.CreateCommand();

                StringBuilder queryBuilder = new StringBuilder();
                // Backticks inside the name are doubled, so the name stays a single quoted
                // identifier.
                queryBuilder.Append($"INSERT INTO `{tableName?.Replace("`", "``")}` (");
                // First() throws on an empty Data array, so at least one row is required.
                queryBuilder.Append(string.Join(", ", requestData.First().Value<JObject>().Properties().Select(p => $"`{p.Name.Replace("`", "``")}`")));
                queryBuilder.Append(") VALUES ");

                StringBuilder valuesBuilder = new StringBuilder();

                for (int i = 0; i < requestData.Count; i++)
                {
                    JObject data = requestData[i] as JObject;
                    valuesBuilder.Append("(");
                    int j = 0;
                    // Each row's values follow the column list of the first row, whatever order its own keys
                    // come in (taking them in the row's own order put values under the wrong columns).
                    JObject columns = requestData.First().Value<JObject>();
                    foreach (JProperty prop in columns.Properties())
                    {
                        // Parameters are named by row and column, e.g. two rows with columns a and
                        // b give (@p0_0, @p0_1), (@p1_0, @p1_1).
                        string parameterName = $"@p{i}_{j}";
                        // A column missing from this row binds null; keys that appear only in
                        // later rows are ignored.
                        cmd.Parameters.AddWithValue(parameterName, data[prop.Name]?.ToString());
                        valuesBuilder.Append(parameterName);
                        if (j < columns.Properties().Count() - 1)
                        {
                            valuesBuilder.Append(", ");
                        }
                        j++;
                    }
                    valuesBuilder.Append(")");
                    if (i < requestData.Count - 1)
                    {
                        valuesBuilder.Append(", ");
                    }

                }
                queryBuilder.Append(valuesBuilder);
                cmd.CommandText = queryBuilder.ToString();

                // All rows go in one statement with no explicit transaction; the using
                // declarations dispose the command and connection on exit.
                cmd.ExecuteNonQuery();

                conn.Close();

            }
            catch (Exception e)
            {
                throw e;
            }

        }
    }
}
