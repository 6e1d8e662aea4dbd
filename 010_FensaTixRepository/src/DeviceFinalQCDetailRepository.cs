using FensaTix.Database.CentralServerControl;

namespace FensaTix.Repository
{
    /// <summary>
    /// The final QC results (DeviceFinalQcdetail) of the central server control database.
    /// </summary>
    public class DeviceFinalQCDetailRepository : Repository<CentralServerControlContext, DeviceFinalQcdetail>
    {
    }
}
