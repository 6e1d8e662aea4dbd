namespace FensaTix.Database.Billing
{
    /// <summary>
    /// A company (or a reseller's company) of a server as it is billed, with its Odoo partner.
    /// </summary>
    public partial class FinancialEntities
    {
        public long Id { get; set; }
        public long ResellerId { get; set; }
        public long CompanyId { get; set; }
        public string ServerGuid { get; set; }
        public long OdooPartnerId { get; set; }
    }
}
