using FensaTix.Database.Workspace;

namespace FensaTix.Repository.Workspace
{
    /// <summary>
    /// The verification state of each site (Workspace database).
    /// </summary>
    public class Workspace_SiteVerificationDetailsRepository : Repository<WorkspaceContext, SiteVerificationDetails>
    {
    }
}
