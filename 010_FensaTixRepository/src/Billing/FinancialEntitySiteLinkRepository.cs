using FensaTix.Database.Billing;

namespace FensaTix.Repository.Billing
{
    /// <summary>
    /// The sites billed to each financial entity.
    /// </summary>
    public class FinancialEntitySiteLinkRepository : Repository<BillingContext, FinancialEntitySiteLinks>
    {
    }
}
