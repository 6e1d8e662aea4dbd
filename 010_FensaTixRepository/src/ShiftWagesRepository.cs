using DataManagerAPI.Databases.RetailCamControlPanel;

namespace FensaTix.Repository
{
    /// <summary>
    /// The shift wages of each site or area.
    /// </summary>
    public class ShiftWagesRepository : Repository<RetailCamControlPanelContext, ShiftWages>
    {
    }
}
