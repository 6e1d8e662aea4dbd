using DataManagerAPI.Databases.RetailCamControlPanel;

namespace FensaTix.Repository
{
    /// <summary>
    /// The mesh hubs' IMEIs (MeshHubDetails), by the hub's company serial.
    /// </summary>
    public class MeshHubDetailsRepository : Repository<RetailCamControlPanelContext, MeshHubDetails>
    {
        /// <summary>
        /// The row of the hub with this company serial, or null.
        /// </summary>
        public MeshHubDetails GetOne(string companySerial)
        {
            return GetOne(w => w.CompanySerial == companySerial);
        }
    }
}
