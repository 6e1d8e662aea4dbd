/*
 * Detail of an installation-support service request as exchanged in JSON. JsonProperty binds each
 * property to a camelCase key. The required ones (server, company, site, pairing code, expected
 * time and job type) make Newtonsoft deserialization throw when they are missing or null.
 */
using VelbeMex.Enums;
using Newtonsoft.Json;
using System;

namespace VelbeMex.ViewModel.ServiceModule
{
    public class InstallationSupportServiceRequestDetailVM
    {
        [JsonProperty("id")]
        public string Id { get; set; }
        [JsonProperty("workOrderNumber")]
        public string WorkOrderNumber { get; set; }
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
        [JsonRequired, JsonProperty("sitePairingCode")]
        public string SitePairingCode { get; set; }
        [JsonProperty("supportChatRoomName")]
        public string SupportChatRoomName { get; set; }
        /// <summary>
        /// Not nullable and required, so the key must carry a date. TimeZone is a separate optional
        /// string and is not applied to this value here.
        /// </summary>
        [JsonRequired, JsonProperty("expectedDateTime")]
        public DateTime ExpectedDateTime { get; set; }
        [JsonProperty("timeZone")]
        public string TimeZone { get; set; }
        [JsonRequired, JsonProperty("jobType")]
        public InstallationSupportJobType JobType { get; set; }
        [JsonProperty("jobDescription")]
        public string JobDescription { get; set; }
        [JsonProperty("itdetail")]
        public object Itdetail { get; set; }
    }
}
