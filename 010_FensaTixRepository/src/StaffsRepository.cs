using DataManagerAPI.Databases.RetailCamControlPanel;

namespace FensaTix.Repository
{
    /// <summary>
    /// The staff of each company.
    /// </summary>
    public class StaffsRepository : Repository<RetailCamControlPanelContext, Staffs>
    {
    }
}
