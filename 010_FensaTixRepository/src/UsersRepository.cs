using DataManagerAPI.Databases.RetailCamControlPanel;

namespace FensaTix.Repository
{
    /// <summary>
    /// The users of this server.
    /// </summary>
    public class UsersRepository : Repository<RetailCamControlPanelContext, Users>
    {
    }
}
