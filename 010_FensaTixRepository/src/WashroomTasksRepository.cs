using DataManagerAPI.Databases.RetailCamControlPanel;

namespace FensaTix.Repository
{
    /// <summary>
    /// The cleaning tasks of the washroom areas.
    /// </summary>
    public class WashroomTasksRepository : Repository<RetailCamControlPanelContext, WashroomTasks>
    {
    }
}
