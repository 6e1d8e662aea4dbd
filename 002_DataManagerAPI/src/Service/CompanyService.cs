/*
 * Fetches one company matching a caller-supplied filter, using a new database context per call
 * that is disposed on return.
 */
using System.Linq;
using DataManagerAPI.Databases.RetailCamControlPanel;
using System.Linq.Expressions;

namespace DataManagerAPI.Service
{
    public class CompanyService
    {
        /*
         * Obtener las compañías
         */
        public Companies GetCompany(Expression<System.Func<Companies, bool>> where)
        {
            using RetailCamControlPanelContext db = new RetailCamControlPanelContext();
            // No match returns the default value; with several matches and no ordering, which one
            // comes first is unspecified.
            return db.Companies.Where(where).FirstOrDefault();
        }
    }
}
