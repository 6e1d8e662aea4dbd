/*
 * Input to create a service request. Detail is an untyped object, so Newtonsoft fills it with a
 * JSON token whose shape this class does not check.
 */
using VelbeMex.Enums;
using Newtonsoft.Json;
using System;

namespace VelbeMex.ViewModel.ServiceModule
{
    public class ServiceRequestCreationVM
    {
        [JsonRequired, JsonProperty("type")]
        public ServiceRequestType Type { get; set; }
        [JsonRequired, JsonProperty("requesterId")]
        public long RequesterId { get; set; }
        [JsonRequired, JsonProperty("requesterName")]
        public string RequesterName { get; set; }
        [JsonRequired, JsonProperty("detail")]
        public object Detail { get; set; }
    }
}
