using DataManagerAPI.Databases.RetailCamControlPanel;

namespace FensaTix.Repository
{
    /// <summary>
    /// The shift hours of each site or area.
    /// </summary>
    public class ShiftPreferencesRepository : Repository<RetailCamControlPanelContext, ShiftPreferences>
    {
    }
}
