using FensaTix.Database.Billing;

namespace FensaTix.Repository.Billing
{
    /// <summary>
    /// The charges of the devices per billing period.
    /// </summary>
    public class UsageDetailRepository : Repository<BillingContext, UsageDetails>
    {
    }
}
