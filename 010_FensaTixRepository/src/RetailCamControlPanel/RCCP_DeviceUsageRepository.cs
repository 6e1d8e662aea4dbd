using DataManagerAPI.Databases.RetailCamControlPanel;

namespace FensaTix.Repository.RetailCamControlPanel
{
    /// <summary>
    /// The spans over which the companies used their devices.
    /// </summary>
    public class RCCP_DeviceUsageRepository : Repository<RetailCamControlPanelContext, DeviceUsages>
    {
    }
}
