using DataManagerAPI.Databases.RetailCamControlPanel;

namespace FensaTix.Repository.RetailCamControlPanel
{
    /// <summary>
    /// The device usage bills of the companies.
    /// </summary>
    public class RCCP_CompanyDeviceUsageBillsRepository : Repository<RetailCamControlPanelContext, CompanyDeviceUsageBills>
    {
    }
}
