using DataManagerAPI.Databases.RetailCamControlPanel;

namespace FensaTix.Repository
{
    /// <summary>
    /// The mobile devices registered for push notifications.
    /// </summary>
    public class UserDevicesRepository : Repository<RetailCamControlPanelContext, UserDevices>
    {
    }
}
