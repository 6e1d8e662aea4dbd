using FensaTix.Database.Billing;

namespace FensaTix.Repository.Billing
{
    /// <summary>
    /// The debits and credits of the billing accounts.
    /// </summary>
    public class TransactionRepository : Repository<BillingContext, Transactions>
    {
    }
}
