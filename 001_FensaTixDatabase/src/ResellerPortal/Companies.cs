namespace FensaTix.Database.ResellerPortal
{
    /// <summary>
    /// A reseller company of the reseller portal.
    /// </summary>
    public partial class Companies
    {
        public long Id { get; set; }
        public string CompanyName { get; set; }
        public long? OdooPartnerId { get; set; }
        public string SageReferenceId { get; set; }
        public bool IsDeleted { get; set; }
    }
}
