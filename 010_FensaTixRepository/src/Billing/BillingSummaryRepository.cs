using FensaTix.Database.Billing;

namespace FensaTix.Repository.Billing
{
    /// <summary>
    /// The billing summaries of the accounts.
    /// </summary>
    public class BillingSummaryRepository : Repository<BillingContext, BillingSummaries>
    {
    }
}
