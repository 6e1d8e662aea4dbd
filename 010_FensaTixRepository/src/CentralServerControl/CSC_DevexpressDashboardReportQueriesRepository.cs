using FensaTix.Database.CentralServerControl;

namespace FensaTix.Repository.CentralServerControl
{
    /// <summary>
    /// The stored dashboard report queries, in the central server control database.
    /// </summary>
    public class CSC_DevexpressDashboardReportQueriesRepository : Repository<CentralServerControlContext, DevexpressDashboardReportQueries>
    {
    }
}
