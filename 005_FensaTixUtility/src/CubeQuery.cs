using System.Collections.Generic;
using Newtonsoft.Json;

namespace FensaTix.Utility
{
    /// <summary>
    /// A Cube.js query as CubeUtility.CallApi posts it (member names are "cube.Member").
    /// </summary>
    public class CubeQuery
    {
        public List<object> filters { get; set; }
        public List<string> dimensions { get; set; }
        public List<string> measures { get; set; }
        public int limit { get; set; }
    }

    /// <summary>
    /// One filter of a Cube.js query (the filters of a query all hold): member, operator and values.
    /// </summary>
    public class And<T1, T2, T3>
    {
        public T1 member { get; set; }

        [JsonProperty("operator")]
        public T2 Operator { get; set; }

        public T3 values { get; set; }

        public And(T1 member, T2 @operator, T3 values)
        {
            this.member = member;
            Operator = @operator;
            this.values = values;
        }
    }
}
