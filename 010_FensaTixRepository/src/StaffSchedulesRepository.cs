using DataManagerAPI.Databases.RetailCamControlPanel;

namespace FensaTix.Repository
{
    /// <summary>
    /// The actual, modified and suggested shifts of the staff.
    /// </summary>
    public class StaffSchedulesRepository : Repository<RetailCamControlPanelContext, StaffSchedules>
    {
    }
}
