using DataManagerAPI.Databases.RetailCamControlPanel;

namespace FensaTix.Repository
{
    /// <summary>
    /// The counter cameras' health checks (FfcounterCameraHcs).
    /// </summary>
    public class FfcounterCameraHcsRepository : Repository<RetailCamControlPanelContext, FfcounterCameraHcs>
    {
    }
}
