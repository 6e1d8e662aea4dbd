using FensaTix.Database.CentralServerControl;

namespace FensaTix.Repository.CentralServerControl
{
    /// <summary>
    /// The daily in/out counts of every server's sites, in the central server control database.
    /// </summary>
    public class CSC_AllServerSiteDailyFootfallDataRepository : Repository<CentralServerControlContext, AllServerSiteDailyFootfallData>
    {
    }
}
