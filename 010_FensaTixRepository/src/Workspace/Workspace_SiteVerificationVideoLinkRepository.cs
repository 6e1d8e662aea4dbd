using FensaTix.Database.Workspace;

namespace FensaTix.Repository.Workspace
{
    /// <summary>
    /// The evidence videos of the sites under verification (Workspace database).
    /// </summary>
    public class Workspace_SiteVerificationVideoLinkRepository : Repository<WorkspaceContext, SiteVerificationVideoLink>
    {
    }
}
