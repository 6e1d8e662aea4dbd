// Stand-in for Plywood, the query server behind Turnilo (POST /plywood at the TurniloServerUrl system setting; no Druid
// or Turnilo runs here). It evaluates the posted Plywood expression over a data cube that is a table of the MariaDB
// database "druid" (the same tables the Druid SQL stand-in reads), and answers {"result": dataset} as Plywood does.
// The body is {"dataCube": name, "expression": ...} or, as PlywoodService.DataCubeExpression writes it,
// {"op": name, "context": ...}. The expression's nodes name their operator in "op" or "action":
//   literal (a value, a SET {setType, elements} or a DATASET {attributes, data}), ref (a name of the row or of an outer
//   row; "main" at the top is the data cube's rows), apply (name, expression per row), filter, split (as Plywood's
//   {splits: {name: expression}, dataName} or as PlywoodService writes it: key name in "expression", key expression in
//   "segmentStream", data name in "name"), sort (expression, direction), limit, the aggregates sum, count, min, max,
//   average and countDistinct (over the operand's rows), timeBucket (duration PTnS/PTnM/PTnH/PnD/PnW/PnM/PnY, in UTC),
//   lookup (a Druid lookup: table `lookups` of "druid"), fallback, overlap (a value in a SET: a time in a time range,
//   a text in a list of texts), is, and, or, not.
// The rows a dataset holds of the cube (its "main" and each split group's rows) are not part of the answer, as in
// Plywood. Times are UTC; a time range is {start, end} with end excluded. An expression it cannot evaluate gets 400.
// The flattened export form that the DataObject metrics post is answered by PlywoodStandIn.Export.cs.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Stubs.Hosts
{
    public static partial class PlywoodStandIn
    {
        private static string DruidConnectionString =>
            Environment.GetEnvironmentVariable("DRUID_STANDIN_DB") ?? "Server=127.0.0.1;Database=druid;Uid=dbuser;Pwd=DataManager-Sample-1";

        public static void Map(IEndpointRouteBuilder endpoints)
        {
            endpoints.MapPost("/plywood", Query);
        }

        private static async Task Query(HttpContext context)
        {
            string body = await new StreamReader(context.Request.Body).ReadToEndAsync();
            context.Response.ContentType = "application/json";
            try
            {
                JObject query = JObject.Parse(body);
                if (query["Metrics"] != null)
                {
                    await Export(context, query);
                    return;
                }
                string cube = (query["dataCube"] ?? query["op"])?.ToString();
                JToken expression = query["expression"] ?? query["context"];
                if (string.IsNullOrEmpty(cube) || expression == null || expression.Type != JTokenType.Object)
                {
                    throw new PlywoodException("the body names no dataCube and expression");
                }
                var evaluator = new Evaluator(cube);
                var root = new Scope(new Dictionary<string, object>(), null, evaluator.Cube);
                object result = evaluator.Evaluate(expression, root);
                if (!(result is PlyDataset dataset))
                {
                    throw new PlywoodException("the expression does not give a dataset");
                }
                await context.Response.WriteAsync(new JObject { ["result"] = ToJs(dataset) }.ToString(Formatting.None));
            }
            catch (Exception exception)
            {
                context.Response.StatusCode = StatusCodes.Status400BadRequest;
                await context.Response.WriteAsync(JsonConvert.SerializeObject(new { error = exception.Message }));
            }
        }

        private class PlywoodException : Exception
        {
            public PlywoodException(string message) : base(message)
            {
            }
        }

        /// <summary>
        /// A dataset: rows of named values, its attribute names in order, its split keys; Raw when it holds cube rows.
        /// </summary>
        private class PlyDataset
        {
            public List<string> Attributes = new List<string>();
            public List<Dictionary<string, object>> Data = new List<Dictionary<string, object>>();
            public List<string> Keys = new List<string>();
            public bool Raw;

            public PlyDataset CopyWith(IEnumerable<Dictionary<string, object>> rows)
            {
                return new PlyDataset { Attributes = new List<string>(Attributes), Data = rows.ToList(), Keys = new List<string>(Keys), Raw = Raw };
            }
        }

        private class PlySet
        {
            public string SetType;
            public List<object> Elements = new List<object>();
        }

        private sealed class TimeRange
        {
            public DateTime Start;
            public DateTime End;

            public override bool Equals(object other)
            {
                return other is TimeRange range && range.Start == Start && range.End == End;
            }

            public override int GetHashCode()
            {
                return Start.GetHashCode() ^ End.GetHashCode();
            }
        }

        /// <summary>
        /// The row an expression is evaluated on, inside the rows of the outer expressions.
        /// </summary>
        private class Scope
        {
            private readonly Dictionary<string, object> Row;
            private readonly Scope Parent;
            private readonly Func<PlyDataset> Main;

            public Scope(Dictionary<string, object> row, Scope parent, Func<PlyDataset> main = null)
            {
                Row = row;
                Parent = parent;
                Main = main;
            }

            public object Lookup(string name)
            {
                if (Row.TryGetValue(name, out object value))
                {
                    return value;
                }
                if (Parent != null)
                {
                    return Parent.Lookup(name);
                }
                if (name == "main" && Main != null)
                {
                    return Main();
                }
                throw new PlywoodException("unknown reference: " + name);
            }
        }

        private class Evaluator
        {
            private readonly string CubeName;
            private PlyDataset CubeRows;
            private readonly Dictionary<string, Dictionary<string, string>> Lookups = new Dictionary<string, Dictionary<string, string>>();

            /// <summary>
            /// The evaluation over the data cube: a table of the database "druid" (an unknown one is refused).
            /// </summary>
            public Evaluator(string cubeName)
            {
                CubeName = cubeName;
                using var connection = new MySqlConnection(DruidConnectionString);
                connection.Open();
                using var exists = new MySqlCommand("SELECT COUNT(*) FROM information_schema.TABLES WHERE TABLE_SCHEMA = DATABASE() AND TABLE_NAME = @name", connection);
                exists.Parameters.AddWithValue("@name", CubeName);
                if (Convert.ToInt64(exists.ExecuteScalar()) == 0 || CubeName.Contains('`'))
                {
                    throw new PlywoodException("unknown data cube: " + CubeName);
                }
            }

            /// <summary>
            /// The data cube's rows: every row of its table in the database "druid" (read once).
            /// </summary>
            public PlyDataset Cube()
            {
                if (CubeRows != null)
                {
                    return CubeRows;
                }
                using var connection = new MySqlConnection(DruidConnectionString);
                connection.Open();
                var dataset = new PlyDataset { Raw = true };
                using var command = new MySqlCommand("SELECT * FROM `" + CubeName + "`", connection);
                using var reader = command.ExecuteReader();
                for (int i = 0; i < reader.FieldCount; i++)
                {
                    dataset.Attributes.Add(reader.GetName(i));
                }
                while (reader.Read())
                {
                    var row = new Dictionary<string, object>();
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        object value = reader.IsDBNull(i) ? null : reader.GetValue(i);
                        row[reader.GetName(i)] = value is DateTime time ? DateTime.SpecifyKind(time, DateTimeKind.Utc) : value;
                    }
                    dataset.Data.Add(row);
                }
                CubeRows = dataset;
                return CubeRows;
            }

            public object Evaluate(JToken expression, Scope scope)
            {
                if (expression == null || expression.Type == JTokenType.Null)
                {
                    return null;
                }
                if (expression.Type != JTokenType.Object)
                {
                    return FromJson(expression);
                }
                string op = (expression["op"] ?? expression["action"])?.ToString();
                switch (op)
                {
                    case "literal":
                        return Literal(expression);
                    case "ref":
                        return scope.Lookup(expression["name"].ToString());
                    case "apply":
                        return Apply(expression, scope);
                    case "filter":
                        {
                            PlyDataset operand = Dataset(expression, scope);
                            return operand.CopyWith(operand.Data.Where(row => Truthy(Evaluate(expression["expression"], new Scope(row, scope)))));
                        }
                    case "split":
                        return Split(expression, scope);
                    case "sort":
                        {
                            PlyDataset operand = Dataset(expression, scope);
                            var sorted = operand.Data.OrderBy(row => Evaluate(expression["expression"], new Scope(row, scope)), Comparer<object>.Create(Compare)).ToList();
                            if (expression["direction"]?.ToString() == "descending")
                            {
                                sorted.Reverse();
                            }
                            return operand.CopyWith(sorted);
                        }
                    case "limit":
                        {
                            PlyDataset operand = Dataset(expression, scope);
                            return operand.CopyWith(operand.Data.Take((int)expression["limit"]));
                        }
                    case "sum":
                    case "count":
                    case "min":
                    case "max":
                    case "average":
                    case "countDistinct":
                        return Aggregate(op, expression, scope);
                    case "timeBucket":
                        // Only the duration is read: any timezone on the node is ignored and
                        // buckets are always cut in UTC, whereas Plywood's timeBucket cuts them in
                        // the timezone it is given.
                        return TimeBucket(Evaluate(expression["operand"], scope), expression["duration"]?.ToString());
                    case "lookup":
                        return Lookup(Evaluate(expression["operand"], scope), expression["lookup"]?.ToString());
                    case "fallback":
                        return Evaluate(expression["operand"], scope) ?? Evaluate(expression["expression"], scope);
                    case "overlap":
                    case "in":
                        return Overlap(Evaluate(expression["operand"], scope), Evaluate(expression["expression"], scope));
                    case "is":
                        return Equals(Key(Evaluate(expression["operand"], scope)), Key(Evaluate(expression["expression"], scope)));
                    case "and":
                        return Truthy(Evaluate(expression["operand"], scope)) && Truthy(Evaluate(expression["expression"], scope));
                    case "or":
                        return Truthy(Evaluate(expression["operand"], scope)) || Truthy(Evaluate(expression["expression"], scope));
                    case "not":
                        return !Truthy(Evaluate(expression["operand"], scope));
                    default:
                        // Other Plywood operators, such as add, subtract, multiply, divide,
                        // concat, contains, match, timeFloor, timePart or numberBucket, land here
                        // and get a 400 through the catch in Query, whereas Plywood evaluates
                        // them.
                        throw new PlywoodException("unsupported expression: " + op);
                }
            }

            private PlyDataset Dataset(JToken expression, Scope scope)
            {
                return Evaluate(expression["operand"], scope) as PlyDataset ?? throw new PlywoodException("the operand of " + (expression["op"] ?? expression["action"]) + " is not a dataset");
            }

            private object Literal(JToken expression)
            {
                JToken value = expression["value"];
                string type = expression["type"]?.ToString();
                if (type == "DATASET")
                {
                    var dataset = new PlyDataset();
                    foreach (JToken attribute in value["attributes"] ?? new JArray())
                    {
                        dataset.Attributes.Add(attribute["name"].ToString());
                    }
                    foreach (JObject datum in (value["data"] ?? new JArray()).Children<JObject>())
                    {
                        dataset.Data.Add(datum.Properties().ToDictionary(p => p.Name, p => FromJson(p.Value)));
                    }
                    return dataset;
                }
                if (type == "SET" || (value is JObject && value["setType"] != null))
                {
                    var set = new PlySet { SetType = value["setType"]?.ToString() };
                    JToken elements = value["elements"];
                    foreach (JToken element in elements is JArray ? elements.Children().ToList() : new List<JToken> { elements })
                    {
                        set.Elements.Add(FromJson(element));
                    }
                    return set;
                }
                return FromJson(value);
            }

            private PlyDataset Apply(JToken expression, Scope scope)
            {
                string name = expression["name"]?.ToString();
                if (string.IsNullOrEmpty(name))
                {
                    throw new PlywoodException("apply without a name");
                }
                PlyDataset operand = Dataset(expression, scope);
                var rows = new List<Dictionary<string, object>>();
                foreach (var row in operand.Data)
                {
                    var applied = new Dictionary<string, object>(row);
                    applied[name] = Evaluate(expression["expression"], new Scope(applied, scope));
                    rows.Add(applied);
                }
                PlyDataset result = operand.CopyWith(rows);
                result.Raw = false;
                if (!result.Attributes.Contains(name))
                {
                    result.Attributes.Add(name);
                }
                return result;
            }

            private PlyDataset Split(JToken expression, Scope scope)
            {
                PlyDataset operand = Dataset(expression, scope);
                var splits = new List<KeyValuePair<string, JToken>>();
                string dataName;
                if (expression["splits"] is JObject named)
                {
                    splits.AddRange(named.Properties().Select(p => new KeyValuePair<string, JToken>(p.Name, p.Value)));
                    dataName = expression["dataName"]?.ToString() ?? "main";
                }
                else
                {
                    splits.Add(new KeyValuePair<string, JToken>(expression["expression"].ToString(), expression["segmentStream"]));
                    dataName = expression["name"]?.ToString() ?? "main";
                }

                var groups = new Dictionary<string, Dictionary<string, object>>();
                var groupRows = new Dictionary<string, List<Dictionary<string, object>>>();
                foreach (var row in operand.Data)
                {
                    var keyValues = splits.Select(s => Evaluate(s.Value, new Scope(row, scope))).ToList();
                    string groupKey = JsonConvert.SerializeObject(keyValues.Select(Key));
                    if (!groups.ContainsKey(groupKey))
                    {
                        var datum = new Dictionary<string, object>();
                        for (int i = 0; i < splits.Count; i++)
                        {
                            datum[splits[i].Key] = keyValues[i];
                        }
                        groups[groupKey] = datum;
                        groupRows[groupKey] = new List<Dictionary<string, object>>();
                    }
                    groupRows[groupKey].Add(row);
                }

                var result = new PlyDataset { Keys = splits.Select(s => s.Key).ToList() };
                result.Attributes.AddRange(result.Keys);
                result.Attributes.Add(dataName);
                foreach (var group in groups)
                {
                    group.Value[dataName] = operand.CopyWith(groupRows[group.Key]);
                    result.Data.Add(group.Value);
                }
                return result;
            }

            private object Aggregate(string op, JToken expression, Scope scope)
            {
                PlyDataset operand = Dataset(expression, scope);
                if (op == "count")
                {
                    return (double)operand.Data.Count;
                }
                var values = operand.Data.Select(row => Evaluate(expression["expression"], new Scope(row, scope))).Where(v => v != null).ToList();
                switch (op)
                {
                    case "sum":
                        return values.Sum(Number);
                    case "average":
                        return operand.Data.Count == 0 ? (object)null : values.Sum(Number) / operand.Data.Count;
                    case "countDistinct":
                        // The distinct values are counted exactly here, whereas Plywood over Druid
                        // gives an approximate count for countDistinct.
                        return (double)values.Select(v => JsonConvert.SerializeObject(Key(v))).Distinct().Count();
                    default:
                        if (values.Count == 0)
                        {
                            return null;
                        }
                        var ordered = values.OrderBy(v => v, Comparer<object>.Create(Compare)).ToList();
                        object extreme = op == "min" ? ordered.First() : ordered.Last();
                        return extreme is DateTime ? extreme : Number(extreme);
                }
            }

            private object Lookup(object key, string lookupName)
            {
                if (key == null)
                {
                    return null;
                }
                if (!Lookups.TryGetValue(lookupName, out var table))
                {
                    table = new Dictionary<string, string>();
                    using var connection = new MySqlConnection(DruidConnectionString);
                    connection.Open();
                    using var command = new MySqlCommand("SELECT LookupKey, LookupValue FROM `lookups` WHERE LookupName = @name", connection);
                    command.Parameters.AddWithValue("@name", lookupName);
                    using var reader = command.ExecuteReader();
                    while (reader.Read())
                    {
                        table[reader.GetString(0)] = reader.IsDBNull(1) ? null : reader.GetString(1);
                    }
                    Lookups[lookupName] = table;
                }
                return table.TryGetValue(Text(key), out string value) ? value : null;
            }
        }

        private static bool Truthy(object value)
        {
            return value is bool flag ? flag : value != null;
        }

        private static object Overlap(object left, object right)
        {
            if (left == null)
            {
                return false;
            }
            if (!(right is PlySet set))
            {
                return Equals(Key(left), Key(right));
            }
            // Only time ranges are tested as ranges; elements of any other set, including
            // Plywood's number and string ranges, are matched by equal text instead of by
            // containment.
            if (set.SetType == "TIME_RANGE")
            {
                return set.Elements.OfType<TimeRange>().Any(range => left is TimeRange other
                    ? other.Start < range.End && range.Start < other.End
                    : left is DateTime time && range.Start <= time && time < range.End);
            }
            return set.Elements.Any(element => Text(element) == Text(left));
        }

        /// <summary>
        /// The bucket of the time: the time floored to the duration (counted from 1970-01-01 for multiples), in UTC.
        /// </summary>
        private static TimeRange TimeBucket(object value, string duration)
        {
            if (value == null)
            {
                return null;
            }
            DateTime time = value is DateTime given ? given : ParseTime(value.ToString());
            Match period = Regex.Match(duration ?? "", @"^P(?:(\d+)([YMWD]))?(?:T(\d+)([HMS]))?$");
            if (!period.Success || (period.Groups[1].Success == period.Groups[3].Success))
            {
                throw new PlywoodException("unsupported duration: " + duration);
            }
            int count = int.Parse(period.Groups[1].Success ? period.Groups[1].Value : period.Groups[3].Value);
            string unit = period.Groups[1].Success ? period.Groups[2].Value : "T" + period.Groups[4].Value;
            DateTime start;
            DateTime end;
            switch (unit)
            {
                case "Y":
                    start = new DateTime(time.Year - (time.Year - 1970) % count, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                    end = start.AddYears(count);
                    break;
                case "M":
                    int months = (time.Year - 1970) * 12 + time.Month - 1;
                    months -= months % count;
                    start = new DateTime(1970 + months / 12, months % 12 + 1, 1, 0, 0, 0, DateTimeKind.Utc);
                    end = start.AddMonths(count);
                    break;
                case "W":
                    DateTime day = time.Date;
                    start = DateTime.SpecifyKind(day.AddDays(-(((int)day.DayOfWeek + 6) % 7)), DateTimeKind.Utc);
                    long weeks = (long)(start - new DateTime(1970, 1, 5)).TotalDays / 7;
                    start = start.AddDays(-7 * (weeks % count));
                    end = start.AddDays(7 * count);
                    break;
                default:
                    TimeSpan step = unit == "D" ? TimeSpan.FromDays(count) : unit == "TH" ? TimeSpan.FromHours(count) : unit == "TM" ? TimeSpan.FromMinutes(count) : TimeSpan.FromSeconds(count);
                    long ticks = (time - DateTime.UnixEpoch).Ticks;
                    start = DateTime.SpecifyKind(DateTime.UnixEpoch.AddTicks(ticks - (ticks % step.Ticks + step.Ticks) % step.Ticks), DateTimeKind.Utc);
                    end = start + step;
                    break;
            }
            return new TimeRange { Start = start, End = end };
        }

        private static DateTime ParseTime(string text)
        {
            return DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal);
        }

        /// <summary>
        /// A JSON value as a value of the evaluation: a time, a time range ({start, end}), a number, a text, a flag.
        /// </summary>
        private static object FromJson(JToken token)
        {
            switch (token?.Type)
            {
                case null:
                case JTokenType.Null:
                case JTokenType.Undefined:
                    return null;
                case JTokenType.Date:
                    DateTime time = (DateTime)token;
                    return time.Kind == DateTimeKind.Unspecified ? DateTime.SpecifyKind(time, DateTimeKind.Utc) : time.ToUniversalTime();
                case JTokenType.Integer:
                case JTokenType.Float:
                    return (double)token;
                case JTokenType.Boolean:
                    return (bool)token;
                case JTokenType.Object:
                    if (token["start"] != null && token["end"] != null)
                    {
                        return new TimeRange { Start = (DateTime)FromJson(TimeToken(token["start"])), End = (DateTime)FromJson(TimeToken(token["end"])) };
                    }
                    return token;
                default:
                    return token.ToString();
            }
        }

        private static JToken TimeToken(JToken token)
        {
            return token.Type == JTokenType.Date ? token : new JValue(ParseTime(token.ToString()));
        }

        private static double Number(object value)
        {
            return value is bool flag ? (flag ? 1 : 0) : Convert.ToDouble(value, CultureInfo.InvariantCulture);
        }

        private static string Text(object value)
        {
            switch (value)
            {
                case null:
                    return null;
                case bool flag:
                    return flag ? "true" : "false";
                case DateTime time:
                    return time.ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'", CultureInfo.InvariantCulture);
                default:
                    return Convert.ToString(value, CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// The value as compared and grouped: numbers as doubles, times and time ranges as their text.
        /// </summary>
        private static object Key(object value)
        {
            switch (value)
            {
                case TimeRange range:
                    return Text(range.Start) + "/" + Text(range.End);
                case DateTime time:
                    return Text(time);
                case bool flag:
                    return flag;
                case string text:
                    return text;
                case null:
                    return null;
                default:
                    return value is IConvertible ? Number(value) : (object)value.ToString();
            }
        }

        private static int Compare(object left, object right)
        {
            object a = Key(left);
            object b = Key(right);
            if (a == null || b == null)
            {
                return a == null ? (b == null ? 0 : -1) : 1;
            }
            if (a is double x && b is double y)
            {
                return x.CompareTo(y);
            }
            return string.CompareOrdinal(Text(a), Text(b));
        }

        /// <summary>
        /// The dataset as Plywood writes it: {attributes: [{name, type}], data, keys}; cube rows are left out.
        /// </summary>
        private static JObject ToJs(PlyDataset dataset)
        {
            var attributes = new JArray();
            var names = new List<string>();
            foreach (string name in dataset.Attributes)
            {
                var values = dataset.Data.Select(row => row.TryGetValue(name, out object value) ? value : null).Where(v => v != null).ToList();
                if (values.Any(v => v is PlyDataset data && data.Raw))
                {
                    continue;
                }
                object sample = values.FirstOrDefault();
                string type = sample is PlyDataset ? "DATASET" : sample is TimeRange ? "TIME_RANGE" : sample is DateTime ? "TIME"
                    : sample is bool ? "BOOLEAN" : sample is string || sample == null ? "STRING" : "NUMBER";
                attributes.Add(new JObject { ["name"] = name, ["type"] = type });
                names.Add(name);
            }
            var data = new JArray();
            foreach (var row in dataset.Data)
            {
                var datum = new JObject();
                foreach (string name in names)
                {
                    datum[name] = ToJson(row.TryGetValue(name, out object value) ? value : null);
                }
                data.Add(datum);
            }
            var result = new JObject { ["attributes"] = attributes, ["data"] = data };
            if (dataset.Keys.Count > 0)
            {
                result["keys"] = new JArray(dataset.Keys);
            }
            return result;
        }

        private static JToken ToJson(object value)
        {
            switch (value)
            {
                case null:
                    return JValue.CreateNull();
                case PlyDataset dataset:
                    return ToJs(dataset);
                case TimeRange range:
                    return new JObject { ["start"] = Text(range.Start), ["end"] = Text(range.End) };
                case DateTime time:
                    return Text(time);
                case JToken token:
                    return token;
                case bool flag:
                    return flag;
                case string text:
                    return text;
                default:
                    return value is IConvertible ? new JValue(Number(value)) : new JValue(value.ToString());
            }
        }
    }
}
