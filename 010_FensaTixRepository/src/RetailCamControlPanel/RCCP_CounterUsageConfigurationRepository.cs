using DataManagerAPI.Databases.RetailCamControlPanel;

namespace FensaTix.Repository.RetailCamControlPanel
{
    /// <summary>
    /// The usage configurations of the counters (what each counter is used for).
    /// </summary>
    public class RCCP_CounterUsageConfigurationRepository : Repository<RetailCamControlPanelContext, CounterUsageConfigurations>
    {
    }
}
