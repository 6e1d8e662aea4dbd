using DataManagerAPI.Databases.RetailCamControlPanel;

namespace FensaTix.Repository
{
    /// <summary>
    /// The dashboard templates and instances.
    /// </summary>
    public class DashboardsRepository : Repository<RetailCamControlPanelContext, Dashboards>
    {
    }
}
