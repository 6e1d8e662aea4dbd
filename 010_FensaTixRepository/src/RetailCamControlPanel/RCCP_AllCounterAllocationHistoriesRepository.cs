using DataManagerAPI.Databases.RetailCamControlPanel;

namespace FensaTix.Repository.RetailCamControlPanel
{
    /// <summary>
    /// The allocation history of the counters of every server.
    /// </summary>
    public class RCCP_AllCounterAllocationHistoriesRepository : Repository<RetailCamControlPanelContext, AllCounterAllocationHistories>
    {
    }
}
