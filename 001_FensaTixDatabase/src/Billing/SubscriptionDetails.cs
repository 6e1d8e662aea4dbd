using System;

namespace FensaTix.Database.Billing
{
    /// <summary>
    /// A plan a billing account subscribes to, until EndDate (none: still running).
    /// </summary>
    public partial class SubscriptionDetails
    {
        public long Id { get; set; }
        public string BillingAccountId { get; set; }
        public string PlanId { get; set; }
        public DateTime? EndDate { get; set; }
    }
}
