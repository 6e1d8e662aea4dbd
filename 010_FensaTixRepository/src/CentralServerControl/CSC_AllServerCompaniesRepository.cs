using DataManagerAPI.Databases.RetailCamControlPanel;
using FensaTix.Database.CentralServerControl;

namespace FensaTix.Repository.CentralServerControl
{
    /// <summary>
    /// The companies of every server, in the central server control database.
    /// </summary>
    public class CSC_AllServerCompaniesRepository : Repository<CentralServerControlContext, AllServerCompanies>
    {
    }
}
