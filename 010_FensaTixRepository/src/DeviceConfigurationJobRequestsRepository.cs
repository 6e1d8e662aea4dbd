using DataManagerAPI.Databases.RetailCamControlPanel;

namespace FensaTix.Repository
{
    /// <summary>
    /// The configuration jobs requested for the devices.
    /// </summary>
    public class DeviceConfigurationJobRequestsRepository : Repository<RetailCamControlPanelContext, DeviceConfigurationJobRequests>
    {
    }
}
