using DataManagerAPI.Databases.RetailCamControlPanel;

namespace FensaTix.Repository
{
    /// <summary>
    /// The commissioning records (Ffcommissions) of the production line's devices.
    /// </summary>
    public class FfcommissionRepository : Repository<RetailCamControlPanelContext, Ffcommissions>
    {
        /// <summary>
        /// The record of the device with this company serial, or null.
        /// </summary>
        public Ffcommissions GetOneByDeviceSerial(string companySerial)
        {
            return GetOne(w => w.CompanySerial == companySerial);
        }
    }
}
