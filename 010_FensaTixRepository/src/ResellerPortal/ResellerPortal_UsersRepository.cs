using FensaTix.Database.ResellerPortal;

namespace FensaTix.Repository.ResellerPortal
{
    /// <summary>
    /// The users of the reseller portal.
    /// </summary>
    public class ResellerPortal_UsersRepository : Repository<ResellerPortalContext, Users>
    {
    }
}
