using DataManagerAPI.Databases.RetailCamControlPanel;

namespace FensaTix.Repository
{
    /// <summary>
    /// The announcement each company shows its users.
    /// </summary>
    public class AnnouncementMessageRepository : Repository<RetailCamControlPanelContext, AnnouncementMessages>
    {
    }
}
