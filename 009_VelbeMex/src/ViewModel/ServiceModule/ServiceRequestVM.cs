/*
 * Full view of a service request: its type, approval state, requester, approver, remarks and an
 * untyped Detail, each bound to a camelCase JSON key. Nothing is marked required, so missing keys
 * leave defaults such as null strings, 0 ids and DateTime.MinValue.
 */
using VelbeMex.Enums;
using Newtonsoft.Json;
using System;

namespace VelbeMex.ViewModel.ServiceModule
{
    public class ServiceRequestVM
    {
        [JsonProperty("id")]
        public string Id { get; set; }
        [JsonProperty("type")]
        public ServiceRequestType Type { get; set; }
        [JsonProperty("autoApprove")]
        public bool AutoApprove { get; set; }
        [JsonProperty("approvalStatus")]
        public ServiceRequestApprovalStatus ApprovalStatus { get; set; }
        [JsonProperty("requesterId")]
        public long RequesterId { get; set; }
        [JsonProperty("requesterName")]
        public string RequesterName { get; set; }
        [JsonProperty("requestCreationDateTime")]
        public DateTime RequestCreationDateTime { get; set; }
        [JsonProperty("remark")]
        public string Remark { get; set; }
        [JsonProperty("disapproveReason")]
        public string DisapproveReason { get; set; }
        /// <summary>
        /// A long, so when no approver is set this reads 0, not null.
        /// </summary>
        [JsonProperty("approverId")]
        public long ApproverId { get; set; }
        [JsonProperty("approverName")]
        public string ApproverName { get; set; }
        [JsonProperty("detail")]
        public object Detail { get; set; }
    }
}
