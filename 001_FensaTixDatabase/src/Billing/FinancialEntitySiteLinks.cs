namespace FensaTix.Database.Billing
{
    /// <summary>
    /// A site (branch) billed to a financial entity.
    /// </summary>
    public partial class FinancialEntitySiteLinks
    {
        public long Id { get; set; }
        public long FinancialEntityId { get; set; }
        public long BranchId { get; set; }
    }
}
