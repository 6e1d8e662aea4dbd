using DataManagerAPI.Databases.RetailCamControlPanel;

namespace FensaTix.Repository.RetailCamControlPanel
{
    /// <summary>
    /// The daily support price of each product type under a support service plan.
    /// </summary>
    public class RCCP_ProductSupportServicePriceRepository : Repository<RetailCamControlPanelContext, ProductSupportServicePrices>
    {
    }
}
