using FensaTix.Database.Workspace;

namespace FensaTix.Repository.Workspace
{
    /// <summary>
    /// The reports generated for the sites under verification (Workspace database).
    /// </summary>
    public class Workspace_SiteReportRepository : Repository<WorkspaceContext, SiteReport>
    {
    }
}
