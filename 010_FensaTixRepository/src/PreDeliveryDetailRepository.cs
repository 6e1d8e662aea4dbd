using FensaTix.Database.CentralServerControl;

namespace FensaTix.Repository
{
    /// <summary>
    /// The pre-delivery results (PreDeliveryDetails) of the central server control database.
    /// </summary>
    public class PreDeliveryDetailRepository : Repository<CentralServerControlContext, PreDeliveryDetails>
    {
        /// <summary>
        /// The result of the device with this company serial, or null.
        /// </summary>
        public PreDeliveryDetails GetOneByDeviceSerial(string companySerial)
        {
            return GetOne(w => w.CompanySerial == companySerial);
        }
    }
}
