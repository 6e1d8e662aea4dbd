/*
 * Log record of a subscription action on a plan for a company, with the action kept as a long.
 */
namespace VelbeMex.ViewModel
{
    public class SubscriptionActivityVM : LogBaseVM
    {
        public long SubscriptionPlanId { get; set; }
        public string Serverguid { get; set; }
        public long CompanyId { get; set; }
        public long SubscriptionAction { get; set; }
        public string Message { get; set; }
    }
}
