/*
 * Plain data holders that describe one HTTP call in RestSharp's terms: a method, an address, and
 * named headers and parameters.
 */
using System.Collections.Generic;
using RestSharp;

namespace FensaTix.Utility.ViewModel
{
    /// <summary>
    /// One HTTP call: its method, address, headers and parameters.
    /// </summary>
    public class ApiPayload
    {
        public Method Method { get; set; }
        public string URL { get; set; }
        /// <summary>
        /// Both lists start empty rather than null, so a caller can add to them without creating
        /// them first.
        /// </summary>
        public List<ApiHeader> HeaderList { get; set; } = new List<ApiHeader>();
        public List<ApiParameter> ParameterList { get; set; } = new List<ApiParameter>();
    }

    public class ApiHeader
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }

    public class ApiParameter
    {
        public string Name { get; set; }
        public string Value { get; set; }
        public ParameterType Type { get; set; }
    }
}
