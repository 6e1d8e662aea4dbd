using System;

namespace FensaTix.Database.Workspace
{
    /// <summary>
    /// The verification state of one site (branch) of a server: when it was last tuned and certified, by whom, whether
    /// it is ready for and done with its QC, and its in/out accuracy and discrepancy (fractions).
    /// </summary>
    public partial class SiteVerificationDetails
    {
        public long Id { get; set; }
        public string ServerGuid { get; set; }
        public long BranchId { get; set; }
        public DateTime? SiteLastTunedDateTime { get; set; }
        public bool IsReadyForSiteQc { get; set; }
        public bool IsSiteQcDone { get; set; }
        public DateTime SiteLastCertifiedDateTime { get; set; }
        public long? CertifiedBy { get; set; }
        public double SiteInOutAccuracy { get; set; }
        public double SiteInOutDiscrepancy { get; set; }
    }
}
