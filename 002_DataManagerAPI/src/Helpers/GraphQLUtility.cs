using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using DataManagerAPI.GraphQL.Models;
using GraphQL;
using GraphQL.Types;

namespace DataManagerAPI.Helpers
{
    /// <summary>
    /// Turns GraphQL arguments into Druid SQL conditions and paging.
    /// </summary>
    public static class GraphQLUtility
    {
        private static readonly Regex Comparison = new Regex(@"^\s*(>=|<=|<>|!=|=|>|<)\s*'?([^']*?)'?\s*$");

        /// <summary>
        /// Adds the paging arguments limit and page to a field's arguments.
        /// </summary>
        public static QueryArguments GetQueryArguments(QueryArguments arguments)
        {
            arguments.Add(new QueryArgument<IntGraphType> { Name = "limit" });
            arguments.Add(new QueryArgument<IntGraphType> { Name = "page" });
            return arguments;
        }

        /// <summary>
        /// "a,b" gives "Column = 'a' OR Column = 'b'"; no value gives null.
        /// </summary>
        public static string GetStringArguments(string column, string commaSeparatedValues)
        {
            var values = (commaSeparatedValues ?? "").Split(',').Select(s => s.Trim()).Where(s => s != "").ToList();
            if (values.Count == 0)
            {
                return null;
            }
            return string.Join(" OR ", values.Select(v => $"{column} = '{v.Replace("'", "''")}'"));
        }

        /// <summary>
        /// ">= 5" gives "Column >= 5"; no value or another form gives null.
        /// </summary>
        public static string GetDoubleArguments(string column, string condition)
        {
            var parts = ParseComparisons(condition);
            if (parts == null || !parts.All(p => double.TryParse(p.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out _)))
            {
                return null;
            }
            return string.Join(" and ", parts.Select(p => new GraphQLDouble { operatorSymbol = p.Key, value = double.Parse(p.Value, CultureInfo.InvariantCulture) })
                .Select(d => $"{column} {d.operatorSymbol} {d.value.ToString(CultureInfo.InvariantCulture)}"));
        }

        /// <summary>
        /// ">= '2024-01-01' and &lt; '2024-02-01'" gives "Column >= '2024-01-01 00:00:00' and Column &lt; '2024-02-01 00:00:00'";
        /// no value or another form gives null.
        /// </summary>
        public static string GetDateTimeArguments(string column, string condition)
        {
            var parts = ParseComparisons(condition);
            if (parts == null || !parts.All(p => DateTime.TryParse(p.Value, CultureInfo.InvariantCulture, DateTimeStyles.None, out _)))
            {
                return null;
            }
            return string.Join(" and ", parts.Select(p =>
                $"{column} {p.Key} '{DateTime.Parse(p.Value, CultureInfo.InvariantCulture).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture)}'"));
        }

        /// <summary>
        /// The limit and page arguments of a field; absent ones keep the defaults (no limit, page 1).
        /// </summary>
        public static DruidResultPagination Pagination(this IResolveFieldContext context)
        {
            var pagination = new DruidResultPagination();
            if (context.HasArgument("limit"))
            {
                pagination.limit = context.GetArgument<long?>("limit");
            }
            if (context.HasArgument("page"))
            {
                pagination.page = context.GetArgument<long?>("page");
            }
            return pagination;
        }

        private static List<KeyValuePair<string, string>> ParseComparisons(string condition)
        {
            if (string.IsNullOrWhiteSpace(condition))
            {
                return null;
            }
            var parts = new List<KeyValuePair<string, string>>();
            foreach (string part in Regex.Split(condition, @"\s+and\s+", RegexOptions.IgnoreCase))
            {
                Match match = Comparison.Match(part);
                if (!match.Success)
                {
                    return null;
                }
                parts.Add(new KeyValuePair<string, string>(match.Groups[1].Value, match.Groups[2].Value));
            }
            return parts;
        }
    }
}
