using DataManagerAPI.Databases.RetailCamControlPanel;

namespace FensaTix.Repository
{
    /// <summary>
    /// The cameras (Ffcameras) of the control panel.
    /// </summary>
    public class FfcameraRepository : Repository<RetailCamControlPanelContext, Ffcameras>
    {
        /// <summary>
        /// The camera with this company serial, or null.
        /// </summary>
        public Ffcameras GetOneByCompanySerial(string companySerial)
        {
            return GetOne(w => w.CompanySerial == companySerial);
        }
    }
}
