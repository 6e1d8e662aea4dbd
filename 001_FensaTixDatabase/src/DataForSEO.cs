using System;
using Newtonsoft.Json.Linq;

namespace FensaTix.Database
{
    /// <summary>
    /// One run of a DataForSEO keyword query, kept as a document of the data_for_seo_keyword collection: when it ran and
    /// the answer the DataForSEO API gave.
    /// </summary>
    public class DataForSEO
    {
        public DateTime LastRunDateTime { get; set; }
        public DataForSEOModel ApiResponse { get; set; }
    }

    /// <summary>
    /// A DataForSEO API answer: its envelope, with the tasks (and their results) as the API sent them.
    /// </summary>
    public class DataForSEOModel
    {
        public string version { get; set; }
        public int status_code { get; set; }
        public string status_message { get; set; }
        public string time { get; set; }
        public decimal cost { get; set; }
        public int tasks_count { get; set; }
        public int tasks_error { get; set; }
        public JArray tasks { get; set; }
    }
}
