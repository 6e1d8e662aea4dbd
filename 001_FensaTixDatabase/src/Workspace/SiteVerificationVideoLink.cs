namespace FensaTix.Database.Workspace
{
    /// <summary>
    /// A video uploaded as evidence for a site under verification.
    /// </summary>
    public partial class SiteVerificationVideoLink
    {
        public long Id { get; set; }
        public string ServerGuid { get; set; }
        public long BranchId { get; set; }
        public long VideoId { get; set; }
    }
}
