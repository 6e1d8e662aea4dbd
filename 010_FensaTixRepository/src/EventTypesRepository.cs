using DataManagerAPI.Databases.RetailCamControlPanel;

namespace FensaTix.Repository
{
    /// <summary>
    /// The event types of api/v3/Event/EventType.
    /// </summary>
    public class EventTypesRepository : Repository<RetailCamControlPanelContext, EventTypes>
    {
    }
}
