/*
 * Builds a fresh Company from each incoming CompanyVM and hands the LDAP work to it: reading the
 * stored settings, upserting them, or testing a connection. No state is kept between calls.
 */
using DomainObject.Company;
using FensaTix.DomainObject.ViewModel;
using FensaTix.Repository;
using ResponseVM = DataManagerAPI.ViewModels.ResponseVM;

namespace Service
{
    public class CompanyService
    {
        public CompanyService()
        {

        }

        public Company GetCompanySettings(CompanyVM companyVM)
        {
            var company = new Company(companyVM);

            company.GetLDAPInfo();

            return company;
        }
        public ResponseVM SaveCompanySettings(CompanyVM companyVM)
        {
            var response = new ResponseVM();
            response.IsSuccessful = false;
            var company = new Company(companyVM);

            response = company.UpsertLDAP();

            return response;
        }
        public ResponseVM TestLDAPConnection(CompanyVM companyVM)
        {
            var response = new ResponseVM();
            response.IsSuccessful = false;
            var company = new Company(companyVM);
            // Only the boolean test outcome is copied into the response; every other ResponseVM
            // field keeps its default.
            response.IsSuccessful = company.TestLDAPConnection();

            return response;
        }
    }
}
