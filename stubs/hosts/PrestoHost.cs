// Stand-in for a Presto coordinator's statement protocol (no Presto server here), at /v1/statement on the hosts program:
// the statement is run at once on MariaDB and answered in one FINISHED QueryResults (columns with Presto type names, data
// rows), or with a Presto error. A catalog maps to the MariaDB database of that name (any case), else its schema does:
// catalog.schema.table names in the statement become database.table. SHOW CREATE TABLE answers the table's DDL in
// Presto's form (lower-case names, Presto types) from information_schema.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;

namespace Stubs.Hosts
{
    /// <summary>
    /// Each POST opens its own MariaDB connection and keeps nothing once it has answered, so unlike
    /// a Presto coordinator no query state stays behind for later polling or cancelling.
    /// </summary>
    public static class PrestoHost
    {
        private const string Part = "(?:\"(?:[^\"]|\"\")+\"|[A-Za-z_][A-Za-z0-9_]*)";

        private static string ConnectionString =>
            Environment.GetEnvironmentVariable("PRESTO_STANDIN_DB") ?? "Server=127.0.0.1;Uid=dbuser;Pwd=DataManager-Sample-1";

        public static void Map(IEndpointRouteBuilder endpoints)
        {
            endpoints.MapPost("/v1/statement", Statement);
            // Both DELETE routes answer 204 and cancel nothing, because no query outlives its
            // POST, whereas a Presto coordinator cancels the query named in the URI.
            endpoints.MapDelete("/v1/statement", context => { context.Response.StatusCode = 204; return Task.CompletedTask; });
            endpoints.MapDelete("/v1/statement/{queryId}", context => { context.Response.StatusCode = 204; return Task.CompletedTask; });
        }

        private static string Unquote(string part)
        {
            return part.StartsWith("\"") ? part.Substring(1, part.Length - 2).Replace("\"\"", "\"") : part;
        }

        private static string Name(string identifier)
        {
            return Regex.IsMatch(identifier, "^[a-z_][a-z0-9_]*$") ? identifier : "\"" + identifier.Replace("\"", "\"\"") + "\"";
        }

        /// <summary>
        /// The MariaDB database of a catalog and schema: the one named like the catalog, else like the schema (any case).
        /// </summary>
        private static string Database(MySqlConnection connection, string catalog, string schema)
        {
            foreach (string name in new[] { catalog, schema })
            {
                using var command = new MySqlCommand("SELECT SCHEMA_NAME FROM information_schema.SCHEMATA WHERE LOWER(SCHEMA_NAME) = LOWER(@name)", connection);
                command.Parameters.AddWithValue("@name", name ?? "");
                if (command.ExecuteScalar() is string database)
                {
                    return database;
                }
            }
            throw new PrestoError("SCHEMA_NOT_FOUND", 1003, "Schema '" + schema + "' does not exist");
        }

        private static string Table(MySqlConnection connection, string database, string table)
        {
            using var command = new MySqlCommand("SELECT TABLE_NAME FROM information_schema.TABLES WHERE TABLE_SCHEMA = @db AND LOWER(TABLE_NAME) = LOWER(@table)", connection);
            command.Parameters.AddWithValue("@db", database);
            command.Parameters.AddWithValue("@table", table);
            return command.ExecuteScalar() as string;
        }

        private static string PrestoType(string dataType, string columnType, object length, object precision, object scale)
        {
            switch (dataType.ToLowerInvariant())
            {
                case "tinyint": return columnType.StartsWith("tinyint(1)") ? "boolean" : "tinyint";
                case "bit": return "boolean";
                case "smallint": return "smallint";
                case "mediumint":
                case "int": return "integer";
                case "bigint": return "bigint";
                case "float": return "real";
                case "double": return "double";
                case "decimal": return "decimal(" + precision + "," + scale + ")";
                case "char": return "char(" + length + ")";
                case "varchar": return "varchar(" + length + ")";
                case "date": return "date";
                case "time": return "time";
                case "datetime":
                case "timestamp": return "timestamp";
                case "binary":
                case "varbinary":
                case "tinyblob":
                case "blob":
                case "mediumblob":
                case "longblob": return "varbinary";
                default: return "varchar";
            }
        }

        private static QueryAnswer ShowCreateTable(MySqlConnection connection, string[] parts, string catalog, string schema)
        {
            string table = parts[parts.Length - 1];
            schema = parts.Length >= 2 ? parts[parts.Length - 2] : schema;
            catalog = parts.Length >= 3 ? parts[0] : catalog;
            string database = Database(connection, catalog, schema);
            string realTable = Table(connection, database, table)
                ?? throw new PrestoError("TABLE_NOT_FOUND", 46, "Table '" + catalog + "." + schema + "." + table + "' does not exist");
            var columns = new List<string>();
            using (var command = new MySqlCommand("SELECT COLUMN_NAME, DATA_TYPE, COLUMN_TYPE, CHARACTER_MAXIMUM_LENGTH, NUMERIC_PRECISION, NUMERIC_SCALE FROM information_schema.COLUMNS WHERE TABLE_SCHEMA = @db AND TABLE_NAME = @table ORDER BY ORDINAL_POSITION", connection))
            {
                command.Parameters.AddWithValue("@db", database);
                command.Parameters.AddWithValue("@table", realTable);
                using var reader = command.ExecuteReader();
                while (reader.Read())
                {
                    columns.Add("   " + Name(reader.GetString(0).ToLowerInvariant()) + " " + PrestoType(reader.GetString(1), reader.GetString(2), reader.GetValue(3), reader.GetValue(4), reader.GetValue(5)));
                }
            }
            string ddl = "CREATE TABLE " + Name(catalog.ToLowerInvariant()) + "." + Name(schema.ToLowerInvariant()) + "." + Name(table.ToLowerInvariant()) + " (\n" + string.Join(",\n", columns) + "\n)";
            return new QueryAnswer { Columns = { ("Create Table", "varchar") }, Rows = { new List<object> { ddl } } };
        }

        private static QueryAnswer Run(MySqlConnection connection, string sql, string catalog, string schema)
        {
            // catalog.schema.table → "database"."table"
            sql = Regex.Replace(sql, Part + "\\s*\\.\\s*" + Part + "\\s*\\.\\s*" + Part, match =>
            {
                string[] parts = Regex.Matches(match.Value, Part).Select(m => Unquote(m.Value)).ToArray();
                string database = Database(connection, parts[0], parts[1]);
                return "\"" + database + "\".\"" + (Table(connection, database, parts[2]) ?? parts[2]) + "\"";
            });
            using (var mode = new MySqlCommand("SET SESSION sql_mode = CONCAT(@@sql_mode, ',ANSI_QUOTES')", connection))
            {
                mode.ExecuteNonQuery();
            }
            if (!string.IsNullOrEmpty(catalog) || !string.IsNullOrEmpty(schema))
            {
                try
                {
                    connection.ChangeDatabase(Database(connection, catalog, schema));
                }
                catch (PrestoError)
                {
                }
            }
            var answer = new QueryAnswer();
            using var command = new MySqlCommand(sql.TrimEnd().TrimEnd(';'), connection);
            using var reader = command.ExecuteReader();
            for (int i = 0; i < reader.FieldCount; i++)
            {
                string type = reader.GetDataTypeName(i);
                // A result's decimal columns are always reported as decimal(38,10), and its
                // varchar columns have no length, whatever the MariaDB column is; Presto reports
                // each column's own precision, scale and length.
                answer.Columns.Add((ColumnName(reader.GetName(i), i), PrestoType(type, type == "BIT" || type == "TINYINT" && reader.GetFieldType(i) == typeof(bool) ? "tinyint(1)" : type, "", 38, 10).Replace("varchar()", "varchar")));
            }
            while (reader.Read())
            {
                var row = new List<object>();
                for (int i = 0; i < reader.FieldCount; i++)
                {
                    object value = reader.IsDBNull(i) ? null : reader.GetValue(i);
                    row.Add(value is DateTime time ? time.ToString("yyyy-MM-dd HH:mm:ss.fff") : value is byte[] bytes ? Convert.ToBase64String(bytes) : value);
                }
                answer.Rows.Add(row);
            }
            return answer;
        }

        /// <summary>
        /// Presto names an expression that has no alias "_col" and its position (count(*) → _col0); MariaDB names it by
        /// its text.
        /// </summary>
        private static string ColumnName(string name, int position)
        {
            return Regex.IsMatch(name, "^[A-Za-z_][A-Za-z0-9_]*$") ? name : "_col" + position;
        }

        private static async Task Statement(HttpContext context)
        {
            string sql = await new StreamReader(context.Request.Body).ReadToEndAsync();
            string catalog = context.Request.Headers["X-Presto-Catalog"].ToString();
            string schema = context.Request.Headers["X-Presto-Schema"].ToString();
            string queryId = DateTime.UtcNow.ToString("yyyyMMdd_HHmmss") + "_" + Guid.NewGuid().ToString("N").Substring(0, 5) + "_standin";
            string host = context.Request.Scheme + "://" + context.Request.Host;
            object error = null;
            QueryAnswer answer = null;
            try
            {
                using var connection = new MySqlConnection(ConnectionString);
                connection.Open();
                Match show = Regex.Match(sql, "^\\s*show\\s+create\\s+table\\s+(" + Part + "(?:\\s*\\.\\s*" + Part + "){0,2})\\s*;?\\s*$", RegexOptions.IgnoreCase);
                answer = show.Success
                    ? ShowCreateTable(connection, Regex.Matches(show.Groups[1].Value, Part).Select(m => Unquote(m.Value)).ToArray(), catalog, schema)
                    : Run(connection, sql, catalog, schema);
            }
            catch (PrestoError e)
            {
                error = new { message = e.Message, errorCode = e.Code, errorName = e.Name, errorType = "USER_ERROR", failureInfo = new { type = "com.facebook.presto.spi.PrestoException", message = e.Message, suppressed = new object[0], stack = new string[0] } };
            }
            catch (MySqlException e)
            {
                // Every MariaDB failure is reported as Presto's SYNTAX_ERROR with code 1, whatever
                // its cause, while Presto gives each kind of failure its own error name and code.
                error = new { message = e.Message, errorCode = 1, errorName = "SYNTAX_ERROR", errorType = "USER_ERROR", failureInfo = new { type = "com.facebook.presto.sql.analyzer.SemanticException", message = e.Message, suppressed = new object[0], stack = new string[0] } };
            }
            // Except for processedRows, these statistics are fixed values, whereas Presto fills
            // them from the query's actual run.
            var stats = new
            {
                state = error == null ? "FINISHED" : "FAILED",
                waitingForPrerequisites = false,
                queued = false,
                scheduled = true,
                nodes = 1,
                totalSplits = 1,
                queuedSplits = 0,
                runningSplits = 0,
                completedSplits = 1,
                userTimeMillis = 0,
                cpuTimeMillis = 0,
                wallTimeMillis = 0,
                waitingForPrerequisitesTimeMillis = 0,
                queuedTimeMillis = 0,
                elapsedTimeMillis = 0,
                processedRows = answer?.Rows.Count ?? 0,
                processedBytes = 0,
                peakMemoryBytes = 0
            };
            object columns = answer?.Columns.Select(c => new
            {
                name = c.Name,
                type = c.Type,
                typeSignature = new
                {
                    rawType = Regex.Replace(c.Type, "\\(.*\\)$", ""),
                    typeArguments = new object[0],
                    literalArguments = new object[0],
                    arguments = Regex.Match(c.Type, "\\((.*)\\)$").Success
                        ? Regex.Match(c.Type, "\\((.*)\\)$").Groups[1].Value.Split(',').Select(n => (object)new { kind = "LONG", value = long.Parse(n) }).ToArray()
                        : new object[0]
                }
            }).ToList();
            context.Response.ContentType = "application/json";
            await context.Response.WriteAsync(JsonConvert.SerializeObject(new
            {
                id = queryId,
                infoUri = host + "/ui/query.html?" + queryId,
                columns,
                data = answer?.Rows,
                stats,
                error
            }));
        }

        private class QueryAnswer
        {
            public List<(string Name, string Type)> Columns { get; } = new List<(string Name, string Type)>();
            public List<List<object>> Rows { get; } = new List<List<object>>();
        }

        private class PrestoError : Exception
        {
            public string Name { get; }
            public int Code { get; }

            public PrestoError(string name, int code, string message) : base(message)
            {
                Name = name;
                Code = code;
            }
        }
    }
}
