using FensaTix.Database.Billing;

namespace FensaTix.Repository.Billing
{
    /// <summary>
    /// The billing accounts.
    /// </summary>
    public class BillingAccountRepository : Repository<BillingContext, BillingAccounts>
    {
    }
}
