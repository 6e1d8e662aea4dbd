using DataManagerAPI.Databases.RetailCamControlPanel;

namespace FensaTix.Repository
{
    /// <summary>
    /// Which areas group which (parent area, child area).
    /// </summary>
    public class AreaGroupingConfigurationsRepository : Repository<RetailCamControlPanelContext, AreaGroupingConfigurations>
    {
    }
}
