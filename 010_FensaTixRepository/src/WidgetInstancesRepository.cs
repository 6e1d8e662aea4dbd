using DataManagerAPI.Databases.RetailCamControlPanel;

namespace FensaTix.Repository
{
    /// <summary>
    /// The widgets saved by each company.
    /// </summary>
    public class WidgetInstancesRepository : Repository<RetailCamControlPanelContext, WidgetInstances>
    {
    }
}
