// Stand-in for Cube.js's REST API load call (POST /cubejs-api/v1/load, and /api/v1/load for a Cube.js served under the
// base path /api): it answers each posted query (queryType "multi" or a single query) by running it on the MariaDB
// database "cubejs" (stubs/hosts/cubejs.sql), where each cube is a table and each member a column. Dimensions are
// grouped, measures aggregated (SUM unless the table _measures names avg, max, min or count), time dimensions
// truncated to their granularity and limited to their dateRange (a compareDateRange gives one result set per range),
// filters (equals, notEquals, contains, notContains, gt, gte, lt, lte, set, notSet, inDateRange, notInDateRange,
// beforeDate, afterDate, and, or) become WHERE (HAVING on measures), order/limit/offset as Cube.js reads them. Values
// come back as Cube.js gives them: numbers as strings, times as "yyyy-MM-ddTHH:mm:ss.fff". A query with a member or
// key that Cube.js would reject is answered 400 with {"error": ...}; a call without Authorization header 403. The
// answer is never "Continue wait": it comes at once. A single query not sent with queryType "multi" is answered with
// its own result ({query, data, annotation}, and total when asked), as Cube.js answers it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Stubs.Hosts
{
    /// <summary>
    /// Load checks the Authorization header, parses the body and validates each query, then calls
    /// Run once per result set on one shared connection. A compareDateRange time dimension gives
    /// one Run for each of its ranges. Run builds a single parameterised SELECT with positional
    /// aliases d0, d1, … and maps them back to member keys when reading rows. Each Run gets a new
    /// Members, which looks up table columns and the _measures aggregations on first use and caches
    /// them only for that Run.
    /// </summary>
    public static class CubeJs
    {
        private static string ConnectionString =>
            Environment.GetEnvironmentVariable("CUBEJS_STANDIN_DB") ?? "Server=127.0.0.1;Database=cubejs;Uid=dbuser;Pwd=DataManager-Sample-1";

        /// <summary>
        /// segments, timezone, renewQuery and ungrouped pass validation here, but Run never reads
        /// them. Cube.js applies segments as filters, converts time dimensions to the given
        /// timezone and drops GROUP BY for ungrouped queries. This stub ignores all of these, so
        /// results stay grouped and times stay as stored.
        /// </summary>
        private static readonly string[] QueryKeys = { "measures", "dimensions", "filters", "timeDimensions", "segments", "limit", "offset", "order", "timezone", "renewQuery", "ungrouped", "total" };
        private static readonly string[] FilterKeys = { "member", "dimension", "operator", "values", "and", "or" };
        private static readonly string[] TimeDimensionKeys = { "dimension", "granularity", "dateRange", "compareDateRange" };

        private static readonly Dictionary<string, string> Granularities = new Dictionary<string, string>
        {
            ["second"] = "CAST(DATE_FORMAT({0}, '%Y-%m-%d %H:%i:%s') AS DATETIME)",
            ["minute"] = "CAST(DATE_FORMAT({0}, '%Y-%m-%d %H:%i:00') AS DATETIME)",
            ["hour"] = "CAST(DATE_FORMAT({0}, '%Y-%m-%d %H:00:00') AS DATETIME)",
            ["day"] = "CAST(DATE({0}) AS DATETIME)",
            ["week"] = "CAST(DATE({0}) - INTERVAL WEEKDAY({0}) DAY AS DATETIME)",
            ["month"] = "CAST(DATE_FORMAT({0}, '%Y-%m-01') AS DATETIME)",
            ["quarter"] = "CAST(MAKEDATE(YEAR({0}), 1) + INTERVAL (QUARTER({0}) - 1) QUARTER AS DATETIME)",
            ["year"] = "CAST(DATE_FORMAT({0}, '%Y-01-01') AS DATETIME)"
        };

        private class QueryException : Exception
        {
            public QueryException(string message) : base(message) { }
        }

        public static async Task Load(HttpContext context)
        {
            context.Response.ContentType = "application/json";
            string authorization = context.Request.Headers["Authorization"].ToString();
            // Any non-empty value other than a bare "Bearer" is accepted. Cube.js verifies the
            // token against its API secret and answers 403 to one that fails, so a wrong or
            // expired token still gets data from this stub.
            if (string.IsNullOrWhiteSpace(authorization) || authorization.Trim() == "Bearer")
            {
                context.Response.StatusCode = StatusCodes.Status403Forbidden;
                await context.Response.WriteAsync(JsonConvert.SerializeObject(new { error = "Authorization header isn't set" }));
                return;
            }
            try
            {
                JObject body = JObject.Parse(await new StreamReader(context.Request.Body).ReadToEndAsync());
                JToken query = body["query"] ?? throw new QueryException("Query param is required");
                var queries = query is JArray array ? array.Children<JObject>().ToList() : new List<JObject> { (JObject)query };
                using var connection = new MySqlConnection(ConnectionString);
                connection.Open();
                var results = new JArray();
                bool compare = false;
                foreach (JObject one in queries)
                {
                    Validate(one);
                    JObject compared = (JObject)one["timeDimensions"]?.FirstOrDefault(t => t["compareDateRange"] != null);
                    if (compared == null)
                    {
                        results.Add(Run(connection, one, null));
                        continue;
                    }
                    compare = true;
                    foreach (JToken range in compared["compareDateRange"])
                    {
                        results.Add(Run(connection, one, range));
                    }
                }
                if ((string)body["queryType"] != "multi" && !compare && results.Count == 1)
                {
                    // A single query not sent as "multi" is answered as Cube.js does: its result itself, with the
                    // number of rows that limit and offset leave out counted in when it asks for the total.
                    JObject single = (JObject)results[0];
                    if ((bool?)queries[0]["total"] == true)
                    {
                        JObject all = (JObject)queries[0].DeepClone();
                        all.Remove("limit");
                        all.Remove("offset");
                        single["total"] = ((JArray)Run(connection, all, null)["data"]).Count;
                    }
                    await context.Response.WriteAsync(single.ToString(Formatting.None));
                    return;
                }
                await context.Response.WriteAsync(new JObject
                {
                    ["queryType"] = compare ? "compareDateRangeQuery" : "regularQuery",
                    ["results"] = results
                }.ToString(Formatting.None));
            }
            catch (Exception exception) when (exception is QueryException || exception is JsonException || exception is InvalidCastException)
            {
                context.Response.StatusCode = StatusCodes.Status400BadRequest;
                await context.Response.WriteAsync(JsonConvert.SerializeObject(new { error = exception.Message }));
            }
        }

        private static void Validate(JObject query)
        {
            foreach (JProperty property in query.Properties().Where(p => !QueryKeys.Contains(p.Name)))
            {
                throw new QueryException($"Invalid query format: \"{property.Name}\" is not allowed");
            }
            foreach (JObject filter in Flatten(query["filters"]))
            {
                foreach (JProperty property in filter.Properties().Where(p => !FilterKeys.Contains(p.Name)))
                {
                    throw new QueryException($"Invalid query format: \"{property.Name}\" is not allowed");
                }
                if (filter["and"] == null && filter["or"] == null && filter["operator"] == null)
                {
                    throw new QueryException("Invalid query format: \"operator\" is required");
                }
            }
            foreach (JObject timeDimension in query["timeDimensions"]?.Children<JObject>() ?? Enumerable.Empty<JObject>())
            {
                foreach (JProperty property in timeDimension.Properties().Where(p => !TimeDimensionKeys.Contains(p.Name)))
                {
                    throw new QueryException($"Invalid query format: \"timeDimensions[0].{property.Name}\" is not allowed");
                }
                if (timeDimension["dimension"] == null)
                {
                    throw new QueryException("Invalid query format: \"timeDimensions[0].dimension\" is required");
                }
                string granularity = timeDimension["granularity"]?.ToString();
                if (granularity != null && !Granularities.ContainsKey(granularity))
                {
                    throw new QueryException($"Invalid query format: \"timeDimensions[0].granularity\" must be one of [{string.Join(", ", Granularities.Keys)}]");
                }
            }
        }

        private static IEnumerable<JObject> Flatten(JToken filters)
        {
            foreach (JObject filter in filters?.Children<JObject>() ?? Enumerable.Empty<JObject>())
            {
                yield return filter;
                foreach (JObject inner in Flatten(filter["and"] ?? filter["or"]))
                {
                    yield return inner;
                }
            }
        }

        /// <summary>
        /// One result set: the query run with the given date range in place of the compareDateRange (null: none).
        /// </summary>
        private static JObject Run(MySqlConnection connection, JObject query, JToken compareRange)
        {
            var members = new Members(connection);
            var parameters = new List<MySqlParameter>();
            var select = new List<string>();
            var groupBy = new List<string>();
            var where = new List<string>();
            var having = new List<string>();
            var keys = new List<(string Alias, string Key)>();
            string cube = null;

            var measures = query["measures"]?.Values<string>().ToList() ?? new List<string>();
            var dimensions = query["dimensions"]?.Values<string>().ToList() ?? new List<string>();
            foreach (string dimension in dimensions)
            {
                string column = members.Column(dimension, ref cube);
                string alias = $"d{select.Count}";
                select.Add($"{column} AS `{alias}`");
                groupBy.Add(column);
                keys.Add((alias, dimension));
            }
            var timeDimensionKeys = new List<string>();
            foreach (JObject timeDimension in query["timeDimensions"]?.Children<JObject>() ?? Enumerable.Empty<JObject>())
            {
                string dimension = timeDimension["dimension"].ToString();
                string column = members.Column(dimension, ref cube);
                JToken range = timeDimension["compareDateRange"] != null ? compareRange : timeDimension["dateRange"];
                if (range != null)
                {
                    (string from, string to) = DateRange(range);
                    where.Add($"{column} BETWEEN {Parameter(parameters, from)} AND {Parameter(parameters, to)}");
                }
                string granularity = timeDimension["granularity"]?.ToString();
                if (granularity != null)
                {
                    string truncated = string.Format(Granularities[granularity], column);
                    string alias = $"d{select.Count}";
                    select.Add($"{truncated} AS `{alias}`");
                    groupBy.Add(truncated);
                    keys.Add((alias, dimension + "." + granularity));
                    timeDimensionKeys.Add(dimension + "." + granularity);
                    if (!dimensions.Contains(dimension))
                    {
                        keys.Add((alias, dimension));
                    }
                }
            }
            foreach (string measure in measures)
            {
                string aggregated = members.Aggregate(measure, ref cube);
                string alias = $"d{select.Count}";
                select.Add($"{aggregated} AS `{alias}`");
                keys.Add((alias, measure));
            }
            if (select.Count == 0)
            {
                throw new QueryException("Query should contain either measures, dimensions or timeDimensions with granularities in order to be valid");
            }
            foreach (JObject filter in query["filters"]?.Children<JObject>() ?? Enumerable.Empty<JObject>())
            {
                string member = Member(filter);
                bool onMeasure = member != null && measures.Contains(member);
                (onMeasure ? having : where).Add(Condition(filter, members, measures, parameters, ref cube));
            }

            var order = new List<string>();
            JToken orderToken = query["order"];
            var orderPairs = orderToken is JObject orderObject
                ? orderObject.Properties().Select(p => (p.Name, p.Value.ToString()))
                : orderToken is JArray orderArray ? orderArray.Select(p => (p[0].ToString(), p[1].ToString())) : null;
            if (orderPairs == null)
            {
                orderPairs = timeDimensionKeys.Any() ? new[] { (timeDimensionKeys[0], "asc") }
                    : measures.Any() ? new[] { (measures[0], "desc") }
                    : dimensions.Any() ? new[] { (dimensions[0], "asc") } : new (string, string)[0];
            }
            foreach ((string member, string direction) in orderPairs)
            {
                var key = keys.FirstOrDefault(k => k.Key == member);
                if (key.Alias == null)
                {
                    throw new QueryException($"Order member is not presented in query: {member}");
                }
                order.Add($"`{key.Alias}` {(direction.Equals("desc", StringComparison.OrdinalIgnoreCase) ? "DESC" : "ASC")}");
            }

            int limit = query["limit"] == null ? 10000 : query["limit"].Value<int>();
            if (limit > 50000)
            {
                throw new QueryException("The query limit has been exceeded: 50000");
            }
            int offset = query["offset"]?.Value<int>() ?? 0;
            string sql = $"SELECT {string.Join(", ", select)} FROM `{cube}`"
                + (where.Any() ? " WHERE " + string.Join(" AND ", where) : "")
                + (groupBy.Any() ? " GROUP BY " + string.Join(", ", groupBy) : "")
                + (having.Any() ? " HAVING " + string.Join(" AND ", having) : "")
                + (order.Any() ? " ORDER BY " + string.Join(", ", order) : "")
                + $" LIMIT {(limit <= 0 ? 10000 : limit)} OFFSET {offset}";

            var data = new JArray();
            using (var command = new MySqlCommand(sql, connection))
            {
                command.Parameters.AddRange(parameters.ToArray());
                using var reader = command.ExecuteReader();
                while (reader.Read())
                {
                    var row = new JObject();
                    foreach ((string alias, string key) in keys)
                    {
                        object value = reader[alias];
                        row[key] = value is DBNull ? JValue.CreateNull()
                            : value is DateTime time ? new JValue(time.ToString("yyyy-MM-ddTHH:mm:ss.fff", CultureInfo.InvariantCulture))
                            : value is bool flag ? new JValue(flag)
                            : new JValue(Convert.ToString(value, CultureInfo.InvariantCulture));
                    }
                    if (compareRange != null)
                    {
                        row["compareDateRange"] = string.Join(" - ", DateRangeOf(compareRange));
                    }
                    data.Add(row);
                }
            }
            return new JObject { ["query"] = query, ["data"] = data, ["annotation"] = new JObject() };
        }

        private static string Member(JObject filter)
        {
            return (filter["member"] ?? filter["dimension"])?.ToString();
        }

        private static string Condition(JObject filter, Members members, List<string> measures, List<MySqlParameter> parameters, ref string cube)
        {
            if (filter["and"] != null || filter["or"] != null)
            {
                string joiner = filter["and"] != null ? " AND " : " OR ";
                var parts = new List<string>();
                foreach (JObject inner in (filter["and"] ?? filter["or"]).Children<JObject>())
                {
                    parts.Add(Condition(inner, members, measures, parameters, ref cube));
                }
                return "(" + string.Join(joiner, parts) + ")";
            }
            string member = Member(filter);
            string column = measures.Contains(member) ? members.Aggregate(member, ref cube) : members.Column(member, ref cube);
            var values = filter["values"]?.Select(v => v.Type == JTokenType.Null ? null : v.ToString()).ToList() ?? new List<string>();
            string op = filter["operator"].ToString();
            string Values() => string.Join(", ", values.Select(v => Parameter(parameters, v)));
            string First() => values.Any() ? Parameter(parameters, values[0]) : throw new QueryException($"Values required for filter: {member} {op}");
            switch (op)
            {
                case "equals":
                    return values.Any() ? $"{column} IN ({Values()})" : "1 = 0";
                case "notEquals":
                    return values.Any() ? $"({column} NOT IN ({Values()}) OR {column} IS NULL)" : "1 = 1";
                case "contains":
                    return "(" + string.Join(" OR ", values.Select(v => $"{column} LIKE {Parameter(parameters, "%" + v + "%")}")) + ")";
                case "notContains":
                    return "(" + string.Join(" AND ", values.Select(v => $"({column} NOT LIKE {Parameter(parameters, "%" + v + "%")} OR {column} IS NULL)")) + ")";
                case "gt":
                    return $"{column} > {First()}";
                case "gte":
                    return $"{column} >= {First()}";
                case "lt":
                    return $"{column} < {First()}";
                case "lte":
                    return $"{column} <= {First()}";
                case "set":
                    return $"{column} IS NOT NULL";
                case "notSet":
                    return $"{column} IS NULL";
                case "inDateRange":
                case "notInDateRange":
                    (string from, string to) = DateRange(filter["values"]);
                    return $"{column} {(op == "notInDateRange" ? "NOT " : "")}BETWEEN {Parameter(parameters, from)} AND {Parameter(parameters, to)}";
                case "beforeDate":
                    return $"{column} < {Parameter(parameters, DateRange(new JArray(values[0])).Item1)}";
                case "afterDate":
                    return $"{column} > {Parameter(parameters, DateRange(new JArray(values[0])).Item2)}";
                default:
                    throw new QueryException($"Invalid query format: \"operator\" must be one of [equals, notEquals, contains, notContains, gt, gte, lt, lte, set, notSet, inDateRange, notInDateRange, beforeDate, afterDate]");
            }
        }

        private static string Parameter(List<MySqlParameter> parameters, object value)
        {
            string name = "@p" + parameters.Count;
            parameters.Add(new MySqlParameter(name, value));
            return name;
        }

        private static string[] DateRangeOf(JToken range)
        {
            (string from, string to) = DateRange(range);
            return new[] { from.Replace(' ', 'T'), to.Replace(' ', 'T') };
        }

        /// <summary>
        /// A date range as Cube.js reads it: [from, to] (to alone when one value), dates alone meaning whole days.
        /// </summary>
        private static (string, string) DateRange(JToken range)
        {
            var values = range is JArray array ? array.Values<string>().ToList() : new List<string> { range.ToString() };
            if (values.Count == 0 || values.Count > 2)
            {
                throw new QueryException("Invalid query format: dateRange must have one or two values");
            }
            DateTime Parse(string value, bool end)
            {
                string text = value.Trim().TrimEnd('Z').Replace('T', ' ');
                if (!DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime time))
                {
                    throw new QueryException($"Can't parse date: '{value}'");
                }
                return Regex.IsMatch(text, @"^\d{4}-\d{2}-\d{2}$") && end ? time.AddDays(1).AddMilliseconds(-1) : time;
            }
            return (Parse(values[0], false).ToString("yyyy-MM-dd HH:mm:ss.fff"), Parse(values[values.Count - 1], true).ToString("yyyy-MM-dd HH:mm:ss.fff"));
        }

        /// <summary>
        /// The cubes (tables) and members (columns) of the database, and the aggregation of each measure.
        /// </summary>
        private class Members
        {
            private readonly MySqlConnection connection;
            private readonly Dictionary<string, HashSet<string>> columns = new Dictionary<string, HashSet<string>>();
            private Dictionary<string, string> aggregations;

            public Members(MySqlConnection connection)
            {
                this.connection = connection;
            }

            public string Column(string member, ref string cube)
            {
                string[] parts = (member ?? "").Split('.');
                if (parts.Length != 2 || !Columns(parts[0]).Contains(parts[1]))
                {
                    throw new QueryException($"'{member}' not found for path '{member}'");
                }
                // Every member of one query must belong to the same cube (table), because the
                // SELECT reads FROM a single table. Cube.js can join cubes when its data model
                // declares a join between them; the stub never joins and raises this error for any
                // mix of cubes.
                if (cube != null && cube != parts[0])
                {
                    throw new QueryException($"Can't find join path to join '{cube}', '{parts[0]}'");
                }
                cube = parts[0];
                return $"`{parts[1]}`";
            }

            public string Aggregate(string measure, ref string cube)
            {
                string column = Column(measure, ref cube);
                if (aggregations == null)
                {
                    aggregations = new Dictionary<string, string>();
                    using var command = new MySqlCommand("SELECT CONCAT(CubeName, '.', MemberName), Aggregation FROM _measures", connection);
                    using var reader = command.ExecuteReader();
                    while (reader.Read())
                    {
                        aggregations[reader.GetString(0)] = reader.GetString(1);
                    }
                }
                string aggregation = aggregations.TryGetValue(measure, out string found) ? found : "sum";
                return aggregation switch
                {
                    "avg" => $"AVG({column})",
                    "max" => $"MAX({column})",
                    "min" => $"MIN({column})",
                    "count" => $"COUNT({column})",
                    _ => $"SUM({column})"
                };
            }

            private HashSet<string> Columns(string cube)
            {
                if (!columns.TryGetValue(cube, out HashSet<string> names))
                {
                    names = new HashSet<string>();
                    using var command = new MySqlCommand("SELECT COLUMN_NAME FROM information_schema.COLUMNS WHERE TABLE_SCHEMA = DATABASE() AND TABLE_NAME = @cube AND TABLE_NAME <> '_measures'", connection);
                    command.Parameters.AddWithValue("@cube", cube);
                    using var reader = command.ExecuteReader();
                    while (reader.Read())
                    {
                        names.Add(reader.GetString(0));
                    }
                    columns[cube] = names;
                }
                return names;
            }
        }
    }
}
