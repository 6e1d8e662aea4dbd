/*
 * Mirrors the report and analytics entries property for property, with JSON keys pinned to the
 * property names, and has no logic.
 */
using FensaTix.TORTELIOEnum;
using RestSharp;
using Newtonsoft.Json;

namespace FensaTix.v3.Domain.Objects
{
    public class DashboardModel
    {
        [JsonProperty(PropertyName = "UserName")]
        public string UserName { get; set; }

        [JsonProperty(PropertyName = "UserRole")]
        public string UserRole { get; set; }

        [JsonProperty(PropertyName = "FilterHyperlink")]
        public string FilterHyperlink { get; set; }

        [JsonProperty(PropertyName = "CompanyId")]
        public long CompanyId { get; set; }

        [JsonProperty(PropertyName = "CompanyName")]
        public string CompanyName { get; set; }

        /// <summary>
        /// FolderId and ParentFolderId are plain longs here, unlike in the report and analytics
        /// models. An absent key leaves 0, and a JSON null makes Json.NET throw.
        /// </summary>
        [JsonProperty(PropertyName = "FolderId")]
        public long FolderId { get; set; }

        [JsonProperty(PropertyName = "FolderName")]
        public string FolderName { get; set; }

        [JsonProperty(PropertyName = "ParentFolderId")]
        public long ParentFolderId { get; set; }

        [JsonProperty(PropertyName = "ReportType")]
        public string ReportType { get; set; }

        [JsonProperty(PropertyName = "URL")]
        public string URL { get; set; }
    }
}
