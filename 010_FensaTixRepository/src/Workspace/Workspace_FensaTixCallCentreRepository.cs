using FensaTix.Database.Workspace;
using FensaTixCallCentre = FensaTix.Database.Module.IncidentModule.Call;

namespace FensaTix.Repository.Workspace
{
    /// <summary>
    /// The call centre's follow-up calls (table FensaTixCallCentre of the Workspace database).
    /// </summary>
    public class Workspace_FensaTixCallCentreRepository : Repository<WorkspaceContext, FensaTixCallCentre>
    {
    }
}
