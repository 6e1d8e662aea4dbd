using DataManagerAPI.Databases.RetailCamControlPanel;

namespace FensaTix.Repository
{
    /// <summary>
    /// The sites (branches) of RetailCamControlPanel.
    /// </summary>
    public class FfbranchesRepository : Repository<RetailCamControlPanelContext, Ffbranches>
    {
    }
}
