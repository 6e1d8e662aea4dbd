using DataManagerAPI.Databases.RetailCamControlPanel;

namespace FensaTix.Repository
{
    /// <summary>
    /// The components consumed in building devices.
    /// </summary>
    public class ComponentConsumptionDetailRepository : Repository<RetailCamControlPanelContext, ComponentConsumptionDetails>
    {
    }
}
