/*
 * Reports one camera's status together with counts of its linked tickets. Properties map to JSON
 * keys of the same spelling, and the class has no logic.
 */
using FensaTix.TORTELIOEnum;
using RestSharp;
using Newtonsoft.Json;

namespace FensaTix.v3.Domain.Objects
{
    public class DeviceStatusViewModel
    {
        [JsonProperty(PropertyName = "CameraName")]
        public string CameraName { get; set; }

        [JsonProperty(PropertyName = "ChipsetSerial")]
        public string ChipsetSerial { get; set; }

        [JsonProperty(PropertyName = "CompanySerial")]
        public string CompanySerial { get; set; }

        [JsonProperty(PropertyName = "Status")]
        public string Status { get; set; }

        /// <summary>
        /// Each count is a nullable int paired with a link string, and a null count stays distinct
        /// from 0. Nothing here keeps a count consistent with its link.
        /// </summary>
        [JsonProperty(PropertyName = "RMATicketCount")]
        public int? RMATicketCount { get; set; }

        [JsonProperty(PropertyName = "RMATicketLink")]
        public string RMATicketLink { get; set; }

        [JsonProperty(PropertyName = "SupportTicketCount")]
        public int? SupportTicketCount { get; set; }

        [JsonProperty(PropertyName = "SupportTicketLink")]
        public string SupportTicketLink { get; set; }

        [JsonProperty(PropertyName = "Remarks")]
        public string Remarks { get; set; }
    }
}
