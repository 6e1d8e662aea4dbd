/*
 * Billing activity log entry for an entity of integer type and string id.
 */
namespace VelbeMex.ViewModel
{
    public class BillingActivityLogVM : LogBaseVM
    {
        public int EntityType { get; set; }
        public string EntityId { get; set; }
        public string Message { get; set; }
    }
}
