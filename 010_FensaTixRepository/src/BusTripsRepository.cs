using DataManagerAPI.Databases.RetailCamControlPanel;

namespace FensaTix.Repository
{
    /// <summary>
    /// The trips run on the bus routes.
    /// </summary>
    public class BusTripsRepository : Repository<RetailCamControlPanelContext, BusTrips>
    {
    }
}
