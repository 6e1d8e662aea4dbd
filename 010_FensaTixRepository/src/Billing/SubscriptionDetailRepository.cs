using FensaTix.Database.Billing;

namespace FensaTix.Repository.Billing
{
    /// <summary>
    /// The plans the billing accounts subscribe to.
    /// </summary>
    public class SubscriptionDetailRepository : Repository<BillingContext, SubscriptionDetails>
    {
    }
}
