namespace FensaTix.Database.Workspace
{
    /// <summary>
    /// A report generated for a site under verification (ReportType: FensaTix.TORTELIOEnum.SiteReportType), with its
    /// metadata as JSON.
    /// </summary>
    public partial class SiteReport
    {
        public long Id { get; set; }
        public string ServerGuid { get; set; }
        public long BranchId { get; set; }
        public int ReportType { get; set; }
        public string ReportGuid { get; set; }
        public string Metadata { get; set; }
    }
}
