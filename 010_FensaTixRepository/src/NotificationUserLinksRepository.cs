using DataManagerAPI.Databases.RetailCamControlPanel;

namespace FensaTix.Repository
{
    /// <summary>
    /// Who is told of which notification message, and whether it was read.
    /// </summary>
    public class NotificationUserLinksRepository : Repository<RetailCamControlPanelContext, NotificationUserLinks>
    {
    }
}
