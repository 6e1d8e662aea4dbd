using DataManagerAPI.Databases.RetailCamControlPanel;

namespace FensaTix.Repository
{
    /// <summary>
    /// The message templates of the companies.
    /// </summary>
    public class MessageTemplatesRepository : Repository<RetailCamControlPanelContext, MessageTemplates>
    {
        public MessageTemplates GetOneById(long id)
        {
            return GetOne(t => t.Id == id);
        }
    }
}
