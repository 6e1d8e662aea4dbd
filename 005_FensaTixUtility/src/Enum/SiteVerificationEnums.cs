namespace FensaTix.TORTELIOEnum
{
    /// <summary>
    /// What a counter is used for at its site (CounterUsageConfigurations.UsageType); the main counters decide a
    /// site's verification steps.
    /// </summary>
    public enum DeviceUsageType
    {
        Main = 1
    }

    /// <summary>
    /// The kind of a report kept for a site under verification (Workspace SiteReport.ReportType).
    /// </summary>
    public enum SiteReportType
    {
        AccuracyReport = 1
    }
}
