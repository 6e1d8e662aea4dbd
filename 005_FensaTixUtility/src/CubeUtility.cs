using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using DataManagerAPI.EnumItem;
using DevExtreme.AspNet.Mvc;
using Newtonsoft.Json.Linq;
using RestSharp;

namespace FensaTix.Utility
{
    /// <summary>
    /// Reads from Cube.js (its load address is Config.json's CubeJsUrl): a cube's rows as a data grid asks for them.
    /// </summary>
    public static class CubeUtility
    {
        private static readonly Dictionary<string, string> Operators = new Dictionary<string, string>
        {
            ["="] = "equals", ["<>"] = "notEquals", [">"] = "gt", [">="] = "gte", ["<"] = "lt", ["<="] = "lte",
            ["contains"] = "contains", ["notcontains"] = "notContains", ["startswith"] = "startsWith", ["endswith"] = "endsWith",
        };

        /// <summary>
        /// The rows of the cube with a dimension for each property of T, filtered by the grid's filter; each row a T.
        /// totalCount is the number of rows the filter matches.
        /// </summary>
        public static IEnumerable<T> GetData<T>(DataSourceLoadOptions loadOptions, string cube, out int totalCount, string aToken = null)
        {
            var query = new JObject
            {
                ["dimensions"] = new JArray(typeof(T).GetProperties().Select(p => cube + "." + p.Name)),
                ["total"] = true,
            };
            if (loadOptions?.Filter != null && loadOptions.Filter.Count > 0)
            {
                query["filters"] = new JArray(ToCubeFilter(loadOptions.Filter, cube));
            }
            JObject answer = Load(query);
            List<JObject> rows = ((JArray)answer["data"]).OfType<JObject>()
                .Select(row => new JObject(row.Properties().Select(p => new JProperty(p.Name.Substring(p.Name.IndexOf('.') + 1), p.Value))))
                .ToList();
            totalCount = (int?)answer["total"] ?? rows.Count;
            return rows.Select(row => row.ToObject<T>()).ToList();
        }

        /// <summary>
        /// Runs a Cube.js query, waiting while Cube.js answers that the result is still being built.
        /// </summary>
        private static JObject Load(JObject query)
        {
            string url = TORTELIOUtility.GetProjectURL((int)ProjectURL.CubeJs);
            for (int attempt = 0; ; attempt++)
            {
                var request = new RestRequest(Method.POST);
                request.AddHeader("Authorization", "Bearer " + DataManagerAPI.Helpers.Utility.CubeJSByPassToken);
                request.AddParameter("application/json", new JObject { ["query"] = query }.ToString(), ParameterType.RequestBody);
                IRestResponse response = new RestClient(url).Execute(request);
                JObject answer = string.IsNullOrEmpty(response.Content) ? new JObject() : JObject.Parse(response.Content);
                if ((string)answer["error"] == "Continue wait" && attempt < 30)
                {
                    Thread.Sleep(1000);
                    continue;
                }
                if (!response.IsSuccessful || answer["data"] == null)
                {
                    throw new Exception($"Cube.js query failed: {(int)response.StatusCode} {response.Content}");
                }
                return answer;
            }
        }

        /// <summary>
        /// A grid filter (["field", "op", value], or filters joined by "and" / "or") as a Cube.js filter.
        /// </summary>
        private static JObject ToCubeFilter(IList filter, string cube)
        {
            List<object> items = filter.Cast<object>().Select(i => i is JValue v ? v.Value : i).ToList();
            if (items.Count == 3 && items[0] is string member && items[1] is string op && Operators.ContainsKey(op.ToLower()))
            {
                return new JObject
                {
                    ["member"] = cube + "." + member,
                    ["operator"] = Operators[op.ToLower()],
                    ["values"] = new JArray(Convert.ToString(items[2])),
                };
            }
            var parts = new JArray();
            string logical = null;
            for (int i = 0; i < items.Count; i++)
            {
                if (i % 2 == 1)
                {
                    string joint = (items[i] as string)?.ToLower();
                    if (joint != "and" && joint != "or" || logical != null && logical != joint)
                    {
                        throw new ArgumentException("Filter not supported: " + items[i]);
                    }
                    logical = joint;
                }
                else
                {
                    parts.Add(ToCubeFilter(items[i] as IList ?? throw new ArgumentException("Filter not supported: " + items[i]), cube));
                }
            }
            return parts.Count == 1 ? (JObject)parts[0] : new JObject { [logical ?? "and"] = parts };
        }
    }
}
