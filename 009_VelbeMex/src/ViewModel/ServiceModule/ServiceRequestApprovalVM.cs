/*
 * Approver id, name and remark for an approval, all three required when read from JSON.
 */
using Newtonsoft.Json;

namespace VelbeMex.ViewModel.ServiceModule
{
    public class ServiceRequestApprovalVM
    {
        [JsonRequired, JsonProperty("approverId")]
        public long ApproverId { get; set; }
        [JsonRequired, JsonProperty("approverName")]
        public string ApproverName { get; set; }
        [JsonRequired, JsonProperty("remark")]
        public string Remark { get; set; }
    }
}
