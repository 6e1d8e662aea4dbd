/*
 * Describes an area within a company and branch, plus the groups it belongs to, as a JSON-mapped
 * data holder with no logic. Every id and flag is nullable, so a missing or null JSON value stays
 * null rather than becoming 0.
 */
using FensaTix.TORTELIOEnum;
using RestSharp;
using System;
using Newtonsoft.Json;

namespace FensaTix.v3.Domain.Objects
{
    public class AreaViewModel
    {
        [JsonProperty(PropertyName = "CompanyId")]
        public long? CompanyId { get; set; }

        [JsonProperty(PropertyName = "BranchId")]
        public long? BranchId { get; set; }

        [JsonProperty(PropertyName = "BranchName")]
        public string BranchName { get; set; }

        [JsonProperty(PropertyName = "Country")]
        public string Country { get; set; }

        [JsonProperty(PropertyName = "TimeZone")]
        public string TimeZone { get; set; }

        [JsonProperty(PropertyName = "AreaId")]
        public long? AreaId { get; set; }

        [JsonProperty(PropertyName = "AreaName")]
        public string AreaName { get; set; }

        [JsonProperty(PropertyName = "AreaType")]
        public int? AreaType { get; set; }

        /// <summary>
        /// This flag is held as a nullable int rather than a bool, and no meaning is attached to
        /// its values here.
        /// </summary>
        [JsonProperty(PropertyName = "IsParentArea")]
        public int? IsParentArea { get; set; }

        [JsonProperty(PropertyName = "AreaCode")]
        public string AreaCode { get; set; }

        /// <summary>
        /// The group fields have plural names but are single strings, and nothing in this model
        /// splits them into separate groups.
        /// </summary>
        [JsonProperty(PropertyName = "AreaGroupNames")]
        public string AreaGroupNames { get; set; }

        [JsonProperty(PropertyName = "AreaGroupTypeNames")]
        public string AreaGroupTypeNames { get; set; }

        [JsonProperty(PropertyName = "AreaGroupIds")]
        public string AreaGroupIds { get; set; }
    }
}
