using DataManagerAPI.Databases.RetailCamControlPanel;

namespace FensaTix.Repository
{
    /// <summary>
    /// The users of the RetailCam control panel.
    /// </summary>
    public class UsersRepository : Repository<RetailCamControlPanelContext, Users>
    {
    }
}
