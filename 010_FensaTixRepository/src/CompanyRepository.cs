using DataManagerAPI.Databases.RetailCamControlPanel;

namespace FensaTix.Repository
{
    /// <summary>
    /// The companies of this server.
    /// </summary>
    public class CompanyRepository : Repository<RetailCamControlPanelContext, Companies>
    {
    }
}
