using DataManagerAPI.Databases.RetailCamControlPanel;

namespace FensaTix.Repository
{
    /// <summary>
    /// The rules of the rule engine.
    /// </summary>
    public class RulesRepository : Repository<RetailCamControlPanelContext, Rules>
    {
    }
}
