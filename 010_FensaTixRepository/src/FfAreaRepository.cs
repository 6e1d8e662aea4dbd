using DataManagerAPI.Databases.RetailCamControlPanel;

namespace FensaTix.Repository
{
    /// <summary>
    /// The areas (rooms) of the RetailCam control panel.
    /// </summary>
    public class FfAreaRepository : Repository<RetailCamControlPanelContext, Ffareas>
    {
    }
}
