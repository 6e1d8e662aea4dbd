using DataManagerAPI.Databases.RetailCamControlPanel;

namespace FensaTix.Repository
{
    /// <summary>
    /// The events of api/v3/Event.
    /// </summary>
    public class EventsRepository : Repository<RetailCamControlPanelContext, Events>
    {
    }
}
