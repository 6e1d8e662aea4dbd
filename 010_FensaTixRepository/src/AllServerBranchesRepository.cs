using DataManagerAPI.Databases.RetailCamControlPanel;

namespace FensaTix.Repository
{
    /// <summary>
    /// The branches (sites) of every server, with their settings.
    /// </summary>
    public class AllServerBranchesRepository : Repository<RetailCamControlPanelContext, AllServerBranches>
    {
    }
}
