using FensaTix.Database.Billing;

namespace FensaTix.Repository.Billing
{
    /// <summary>
    /// The billing plans.
    /// </summary>
    public class PlanRepository : Repository<BillingContext, Plans>
    {
    }
}
