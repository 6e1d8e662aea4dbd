using DataManagerAPI.Databases.RetailCamControlPanel;

namespace FensaTix.Repository
{
    /// <summary>
    /// The user comments of api/v3/UserComment.
    /// </summary>
    public class UserCommentsRepository : Repository<RetailCamControlPanelContext, UserComments>
    {
    }
}
