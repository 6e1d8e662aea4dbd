using DataManagerAPI.Databases.RetailCamControlPanel;

namespace FensaTix.Repository
{
    /// <summary>
    /// The branches (sites).
    /// </summary>
    public class FfBranchRepository : Repository<RetailCamControlPanelContext, Ffbranches>
    {
    }
}
