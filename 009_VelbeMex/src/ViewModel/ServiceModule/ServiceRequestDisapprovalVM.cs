/*
 * Adds a required disapproval reason to the three inherited required approval fields.
 */
using Newtonsoft.Json;

namespace VelbeMex.ViewModel.ServiceModule
{
    public class ServiceRequestDisapprovalVM : ServiceRequestApprovalVM
    {
        [JsonRequired, JsonProperty("disapproveReason")]
        public string DisapproveReason { get; set; }
    }
}
