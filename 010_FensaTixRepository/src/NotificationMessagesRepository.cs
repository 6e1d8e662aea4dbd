using DataManagerAPI.Databases.RetailCamControlPanel;

namespace FensaTix.Repository
{
    /// <summary>
    /// The notification messages that users (or devices) are told of.
    /// </summary>
    public class NotificationMessagesRepository : Repository<RetailCamControlPanelContext, NotificationMessages>
    {
    }
}
