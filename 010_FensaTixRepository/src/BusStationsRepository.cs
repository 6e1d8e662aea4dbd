using DataManagerAPI.Databases.RetailCamControlPanel;

namespace FensaTix.Repository
{
    /// <summary>
    /// The stations of the bus routes.
    /// </summary>
    public class BusStationsRepository : Repository<RetailCamControlPanelContext, BusStations>
    {
    }
}
