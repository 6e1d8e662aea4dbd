// The flattened export form of the Plywood stand-in (PlywoodStandIn.cs), as the FC metrics of DataObject post it
// (dbiPlywood): {"StartDate", "EndDate" ("yyyy-MM-dd HH:mm"), "Metrics": [metric, ...], "Splits": [dimension, ...,
// {"Time": period}], "FilterObject": {dimension: [values]}} (lists may also come nested one level deeper) over the cube
// "site-area-1m-data" of the database "druid".
// A metric is a column and its aggregation ("FC01_1_Sum", "_Avg", "_Min", "_Max", "_Count"); the dimensions Company,
// Branch and Area are its CompanyId, BranchId and AreaId; the period is P1Y, P1M, P7D (weeks from Monday), P1D, PT1H
// (or PT60M) or PT1M. The answer is a JSON array of flat rows: {"Time": {"start", "end"}, one key per split dimension
// ("CompanyId", "BranchId", "AreaId"), one per metric}.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Stubs.Hosts
{
    public static partial class PlywoodStandIn
    {
        private static readonly Dictionary<string, string> ExportDimensions = new Dictionary<string, string>
        {
            ["Company"] = "CompanyId", ["Branch"] = "BranchId", ["Area"] = "AreaId",
        };

        private static readonly Dictionary<string, string> ExportAggregations = new Dictionary<string, string>
        {
            ["sum"] = "SUM", ["avg"] = "AVG", ["min"] = "MIN", ["max"] = "MAX", ["count"] = "COUNT",
        };

        private static readonly Dictionary<string, (string Start, string End)> ExportPeriods = new Dictionary<string, (string, string)>
        {
            ["P1Y"] = ("MAKEDATE(YEAR(__time), 1)", "INTERVAL 1 YEAR"),
            ["P1M"] = ("CAST(DATE_FORMAT(__time, '%Y-%m-01') AS DATETIME)", "INTERVAL 1 MONTH"),
            ["P7D"] = ("CAST(DATE(__time) - INTERVAL WEEKDAY(__time) DAY AS DATETIME)", "INTERVAL 7 DAY"),
            ["P1D"] = ("CAST(DATE(__time) AS DATETIME)", "INTERVAL 1 DAY"),
            ["PT1H"] = ("CAST(DATE_FORMAT(__time, '%Y-%m-%d %H:00:00') AS DATETIME)", "INTERVAL 1 HOUR"),
            ["PT60M"] = ("CAST(DATE_FORMAT(__time, '%Y-%m-%d %H:00:00') AS DATETIME)", "INTERVAL 1 HOUR"),
            ["PT1M"] = ("CAST(DATE_FORMAT(__time, '%Y-%m-%d %H:%i:00') AS DATETIME)", "INTERVAL 1 MINUTE"),
        };

        private static async Task Export(HttpContext context, JObject query)
        {
            var columns = new List<string>();
            var groups = new List<string>();
            string period = null;
            foreach (JToken split in (JArray)query["Splits"] ?? new JArray())
            {
                if (split.Type != JTokenType.Object)
                {
                    // A dimension name, or a list of them.
                    foreach (string dimension in split is JArray dimensions ? dimensions.Select(d => (string)d) : new[] { (string)split })
                    {
                        string column = ExportDimensions.TryGetValue(dimension, out string name) ? name : throw new PlywoodException("unknown dimension " + dimension);
                        columns.Add($"`{column}`");
                        groups.Add($"`{column}`");
                    }
                }
                else if (split["Time"] != null)
                {
                    period = (string)split["Time"];
                }
            }
            if (period != null)
            {
                (string start, string length) = ExportPeriods.TryGetValue(period, out var bucket) ? bucket : throw new PlywoodException("unknown period " + period);
                columns.Add($"{start} AS `TimeStart`, {start} + {length} AS `TimeEnd`");
                groups.Add("`TimeStart`");
            }
            var metrics = new List<string>();
            foreach (string metric in ((JArray)query["Metrics"]).SelectMany(m => m is JArray list ? list.Select(i => (string)i) : new[] { (string)m }))
            {
                int cut = metric.LastIndexOf('_');
                string column = cut > 0 ? metric.Substring(0, cut) : "";
                if (cut <= 0 || !ExportAggregations.TryGetValue(metric.Substring(cut + 1).ToLower(), out string aggregation)
                    || !new[] { "FC01_1", "FC02_1", "SO01_1", "FC05" }.Contains(column))
                {
                    throw new PlywoodException("unknown metric " + metric);
                }
                columns.Add($"{aggregation}(`{column}`) AS `{metric}`");
                metrics.Add(metric);
            }

            using var connection = new MySqlConnection(DruidConnectionString);
            await connection.OpenAsync();
            var command = connection.CreateCommand();
            var where = new List<string> { "__time >= @start", "__time <= @end" };
            command.Parameters.AddWithValue("@start", DateTime.Parse((string)query["StartDate"], CultureInfo.InvariantCulture));
            command.Parameters.AddWithValue("@end", DateTime.Parse((string)query["EndDate"], CultureInfo.InvariantCulture));
            foreach (JProperty filter in ((JObject)query["FilterObject"] ?? new JObject()).Properties())
            {
                string column = ExportDimensions.TryGetValue(filter.Name, out string name) ? name : throw new PlywoodException("unknown filter " + filter.Name);
                List<string> values = filter.Value.SelectMany(v => v is JArray inner ? inner.Select(i => (string)i) : new[] { (string)v }).ToList();
                var names = values.Select((v, i) => $"@{column}{i}").ToList();
                for (int i = 0; i < values.Count; i++)
                {
                    command.Parameters.AddWithValue(names[i], values[i]);
                }
                where.Add(values.Count == 0 ? "FALSE" : $"`{column}` IN ({string.Join(", ", names)})");
            }
            command.CommandText = $"SELECT {string.Join(", ", columns)} FROM `site-area-1m-data` WHERE {string.Join(" AND ", where)}"
                + (groups.Count > 0 ? $" GROUP BY {string.Join(", ", groups)} ORDER BY {string.Join(", ", groups)}" : "");

            var rows = new JArray();
            using (var reader = await command.ExecuteReaderAsync())
            {
                while (await reader.ReadAsync())
                {
                    var row = new JObject();
                    if (period != null)
                    {
                        row["Time"] = new JObject
                        {
                            ["start"] = reader.GetDateTime(reader.GetOrdinal("TimeStart")).ToString("yyyy-MM-ddTHH:mm:ss.fffZ", CultureInfo.InvariantCulture),
                            ["end"] = reader.GetDateTime(reader.GetOrdinal("TimeEnd")).ToString("yyyy-MM-ddTHH:mm:ss.fffZ", CultureInfo.InvariantCulture),
                        };
                    }
                    foreach (string column in ExportDimensions.Values.Where(c => groups.Contains($"`{c}`")))
                    {
                        row[column] = reader[column]?.ToString();
                    }
                    foreach (string metric in metrics)
                    {
                        double value = reader[metric] is DBNull ? double.NaN : Convert.ToDouble(reader[metric]);
                        // Whole numbers come back without a fraction, as JavaScript's JSON writes them.
                        row[metric] = double.IsNaN(value) ? null : value == Math.Floor(value) ? new JValue((long)value) : new JValue(value);
                    }
                    rows.Add(row);
                }
            }
            await context.Response.WriteAsync(rows.ToString(Formatting.None));
        }
    }
}
