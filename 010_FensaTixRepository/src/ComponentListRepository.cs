using DataManagerAPI.Databases.RetailCamControlPanel;

namespace FensaTix.Repository
{
    /// <summary>
    /// The components of the production line's stock.
    /// </summary>
    public class ComponentListRepository : Repository<RetailCamControlPanelContext, ComponentList>
    {
    }
}
