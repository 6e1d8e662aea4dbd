using DataManagerAPI.Databases.RetailCamControlPanel;

namespace FensaTix.Repository
{
    /// <summary>
    /// The cameras (devices) of RetailCamControlPanel.
    /// </summary>
    public class FfcameraRepository : Repository<RetailCamControlPanelContext, Ffcameras>
    {
        public Ffcameras GetOneByCompanySerial(string companySerial)
        {
            return GetOne(camera => camera.CompanySerial == companySerial);
        }
    }
}
