/*
 * Holds one analytics entry as a flat set of properties with no logic. Each property is mapped by
 * Json.NET to a JSON key spelled the same as the property, and the explicit names keep those keys
 * fixed even if a property is renamed.
 */
using FensaTix.TORTELIOEnum;
using VelbeMex;
using Itenso.TimePeriod;
using Newtonsoft.Json;

namespace FensaTix.v3.Domain.Objects
{
    public class AnalyticsModel
    {
        [JsonProperty(PropertyName = "UserName")]
        public string UserName { get; set; }

        [JsonProperty(PropertyName = "UserRole")]
        public string UserRole { get; set; }

        [JsonProperty(PropertyName = "FilterHyperlink")]
        public string FilterHyperlink { get; set; }

        /// <summary>
        /// CompanyId is a plain long, unlike the nullable folder ids below. A missing key leaves it
        /// at 0, and a JSON null makes Json.NET throw.
        /// </summary>
        [JsonProperty(PropertyName = "CompanyId")]
        public long CompanyId { get; set; }

        [JsonProperty(PropertyName = "CompanyName")]
        public string CompanyName { get; set; }

        [JsonProperty(PropertyName = "FolderId")]
        public long? FolderId { get; set; }

        [JsonProperty(PropertyName = "FolderName")]
        public string FolderName { get; set; }

        [JsonProperty(PropertyName = "ParentFolderId")]
        public long? ParentFolderId { get; set; }

        [JsonProperty(PropertyName = "ReportType")]
        public string ReportType { get; set; }

        [JsonProperty(PropertyName = "URL")]
        public string URL { get; set; }
    }
}
