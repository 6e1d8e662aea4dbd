using DataManagerAPI.Databases.RetailCamControlPanel;

namespace FensaTix.Repository
{
    /// <summary>
    /// The v8 page access of each user.
    /// </summary>
    public class FfpageAccessesRepository : Repository<RetailCamControlPanelContext, FfpageAccesses>
    {
    }
}
