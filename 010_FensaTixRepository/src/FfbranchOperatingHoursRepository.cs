using DataManagerAPI.Databases.RetailCamControlPanel;

namespace FensaTix.Repository
{
    /// <summary>
    /// The opening hours of each branch, one row a day.
    /// </summary>
    public class FfbranchOperatingHoursRepository : Repository<RetailCamControlPanelContext, FfbranchOperatingHours>
    {
    }
}
