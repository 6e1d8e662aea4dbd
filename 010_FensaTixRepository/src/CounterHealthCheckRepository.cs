using DataManagerAPI.Databases.RetailCamControlPanel;

namespace FensaTix.Repository
{
    /// <summary>
    /// The health-check row of each counter (device).
    /// </summary>
    public class CounterHealthCheckRepository : Repository<RetailCamControlPanelContext, CounterHealthChecks>
    {
        public CounterHealthChecks GetOneByDeviceSerial(string companySerial)
        {
            return GetOne(check => check.CompanySerial == companySerial);
        }
    }
}
