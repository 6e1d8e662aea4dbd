using DataManagerAPI.Databases.RetailCamControlPanel;

namespace FensaTix.Repository
{
    /// <summary>
    /// The linked-record details of entity comments (EntityComment).
    /// </summary>
    public class EntityCommentDetailsRepository : Repository<RetailCamControlPanelContext, EntityCommentDetails>
    {
    }
}
