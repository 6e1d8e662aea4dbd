using FensaTix.Database.Billing;

namespace FensaTix.Repository.Billing
{
    /// <summary>
    /// The financial entities (billed companies).
    /// </summary>
    public class FinancialEntitiesRepository : Repository<BillingContext, FinancialEntities>
    {
    }
}
