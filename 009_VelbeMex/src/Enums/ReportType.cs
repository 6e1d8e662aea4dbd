/*
 * Report kinds: plain report, dashboard, or marketing effectiveness report, valued 1 to 3.
 */
namespace VelbeMex.Enums
{ 
    public enum ReportType
    {
        Report = 1,
        Dashboard = 2,
        MarketingEffectivenessReport = 3,
    }
}
