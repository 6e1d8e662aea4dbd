using DataManagerAPI.Databases.RetailCamControlPanel;

namespace FensaTix.Repository.RetailCamControlPanel
{
    /// <summary>
    /// The support contract subscriptions of the companies.
    /// </summary>
    public class RCCP_CompanySupportContractSubscriptionsRepository : Repository<RetailCamControlPanelContext, CompanySupportContractSubscriptions>
    {
    }
}
