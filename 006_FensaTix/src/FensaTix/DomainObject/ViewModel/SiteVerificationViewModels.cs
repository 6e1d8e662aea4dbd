using FensaTix.TORTELIOEnum;
using System;

namespace FensaTix.DomainObject.ViewModel
{
    /// <summary>
    /// The row of the Presto view hive.default.vr_verification_sla_view: the verification (vr30, vr31) and tuning
    /// (vr32, vr33) limits.
    /// </summary>
    public class VerificationSLAViewVM
    {
        public long vr30 { get; set; }
        public long vr31 { get; set; }
        public long vr32 { get; set; }
        public long vr33 { get; set; }
    }

    /// <summary>
    /// A day of a site's in (Pfc01) and out (Pfc02) counts, from the Presto view
    /// hive.default.allserversitedailyfootfalldata_last14d_view.
    /// </summary>
    public class AllServerSiteDailyFootfallDataLast14dViewVM
    {
        public DateTime ValueDateTime { get; set; }
        public double Pfc01 { get; set; }
        public double Pfc02 { get; set; }
    }

    /// <summary>
    /// A site's accuracy report address, from the Presto view hive.default.site_accuracy_report_url_view.
    /// </summary>
    public class SiteAccuracyReportUrlViewVM
    {
        public string url { get; set; }
    }

    /// <summary>
    /// A report kept for a site under verification: its address, its metadata (JSON) and its guid.
    /// </summary>
    public class ReportDetail
    {
        public SiteReportType ReportType { get; set; }
        public string Url { get; set; }
        public string Metadata { get; set; }
        public string Guid { get; set; }
    }
}
