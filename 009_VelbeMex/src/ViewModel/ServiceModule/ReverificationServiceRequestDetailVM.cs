/*
 * Detail of a reverification request. Every property except Id is required on JSON input,
 * including the lists of reason codes and device serials.
 */
using VelbeMex.Enums;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace VelbeMex.ViewModel.ServiceModule
{
    public class ReverificationServiceRequestDetailVM
    {
        [JsonProperty("id")]
        public string Id { get; set; }
        [JsonRequired, JsonProperty("serverId")]
        public string ServerId { get; set; }
        [JsonRequired, JsonProperty("companyId")]
        public long CompanyId { get; set; }
        [JsonRequired, JsonProperty("companyName")]
        public string CompanyName { get; set; }
        [JsonRequired, JsonProperty("siteId")]
        public long SiteId { get; set; }
        [JsonRequired, JsonProperty("siteName")]
        public string SiteName { get; set; }
        [JsonRequired, JsonProperty("storeStatus")]
        public string StoreStatus { get; set; }
        /// <summary>
        /// Being required rejects a missing or null key, but an empty array still deserializes.
        /// </summary>
        [JsonRequired, JsonProperty("reasons")]
        public List<long> Reasons { get; set; }
        [JsonRequired, JsonProperty("deviceSerials")]
        public List<string> DeviceSerials { get; set; }
    }
}
