using DataManagerAPI.Databases.RetailCamControlPanel;
using DataManagerAPI.Helpers;
using FensaTix.Repository;
using VelbeMex.ImportRuleViewModel;

namespace FensaTix.v3.Domain.Services
{
    /// <summary>
    /// Brings a company exported from another server (Company.EntityData) onto this one.
    /// </summary>
    public class AccountManager
    {
        private readonly CompanyRepository _companyRepository = new CompanyRepository();
        private readonly CompanySettingRepository _companySettingRepository = new CompanySettingRepository();

        /// <summary>
        /// Writes the company row of the entity data (Info), keeping its id.
        /// </summary>
        public Companies CreateCompany(EntityData entityData)
        {
            Companies company = entityData.Info.ParseTo<Companies>();
            _companyRepository.Upsert(company);
            return company;
        }

        /// <summary>
        /// Writes the settings row of the entity data (Data) for the company of its Info.
        /// </summary>
        public void UpdateCompanySetting(EntityData entityData)
        {
            CompanySettings settings = entityData.Data.ParseTo<CompanySettings>();
            settings.CompanyId = entityData.Info.ParseTo<Companies>().Id;
            _companySettingRepository.Upsert(settings);
        }
    }
}
