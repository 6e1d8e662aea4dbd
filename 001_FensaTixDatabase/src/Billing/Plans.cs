namespace FensaTix.Database.Billing
{
    /// <summary>
    /// A billing plan, of one account or shared (no BillingAccountId), possibly based on another plan.
    /// </summary>
    public partial class Plans
    {
        public string Id { get; set; }
        public string BillingAccountId { get; set; }
        public string BasePlanId { get; set; }
    }
}
