using DataManagerAPI.Databases.RetailCamControlPanel;

namespace FensaTix.Repository
{
    /// <summary>
    /// The areas of RetailCamControlPanel.
    /// </summary>
    public class FfareasRepository : Repository<RetailCamControlPanelContext, Ffareas>
    {
    }
}
