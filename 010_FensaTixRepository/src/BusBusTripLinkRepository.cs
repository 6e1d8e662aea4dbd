using DataManagerAPI.Databases.RetailCamControlPanel;

namespace FensaTix.Repository
{
    /// <summary>
    /// The devices (buses) that run each bus trip on a date.
    /// </summary>
    public class BusBusTripLinkRepository : Repository<RetailCamControlPanelContext, BusBusTripLink>
    {
    }
}
