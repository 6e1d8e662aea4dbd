using DataManagerAPI.Databases.RetailCamControlPanel;

namespace FensaTix.Repository
{
    /// <summary>
    /// The bus routes of each company.
    /// </summary>
    public class BusRoutesRepository : Repository<RetailCamControlPanelContext, BusRoutes>
    {
    }
}
