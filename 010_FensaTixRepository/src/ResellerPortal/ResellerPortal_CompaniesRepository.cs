using FensaTix.Database.ResellerPortal;

namespace FensaTix.Repository.ResellerPortal
{
    /// <summary>
    /// The reseller companies of the reseller portal.
    /// </summary>
    public class ResellerPortal_CompaniesRepository : Repository<ResellerPortalContext, Companies>
    {
    }
}
