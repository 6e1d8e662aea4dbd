using DataManagerAPI.Databases.RetailCamControlPanel;

namespace FensaTix.Repository
{
    /// <summary>
    /// The members of the user groups.
    /// </summary>
    public class UserGroupLinksRepository : Repository<RetailCamControlPanelContext, UserGroupLinks>
    {
    }
}
