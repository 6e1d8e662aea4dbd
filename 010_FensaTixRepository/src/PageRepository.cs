using DataManagerAPI.Databases.RetailCamControlPanel;

namespace FensaTix.Repository
{
    /// <summary>
    /// The pages granted to each company and each user.
    /// </summary>
    public class PageRepository : Repository<RetailCamControlPanelContext, PageAccesses>
    {
    }
}
