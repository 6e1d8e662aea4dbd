using DataManagerAPI.Databases.RetailCamControlPanel;

namespace FensaTix.Repository
{
    /// <summary>
    /// The settings row of each company.
    /// </summary>
    public class CompanySettingRepository : Repository<RetailCamControlPanelContext, CompanySettings>
    {
        public CompanySettings GetOne(long companyId)
        {
            return GetOne(setting => setting.CompanyId == companyId);
        }
    }
}
