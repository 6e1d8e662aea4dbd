using DataManagerAPI.Databases.RetailCamControlPanel;

namespace FensaTix.Repository
{
    /// <summary>
    /// The metrics (threshold and current value) of the washroom areas.
    /// </summary>
    public class WashroomAreaMetricsRepository : Repository<RetailCamControlPanelContext, WashroomAreaMetrics>
    {
    }
}
