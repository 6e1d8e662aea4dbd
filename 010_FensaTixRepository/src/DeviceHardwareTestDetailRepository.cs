using FensaTix.Database.CentralServerControl;

namespace FensaTix.Repository
{
    /// <summary>
    /// The hardware (black box) test results (DeviceHardwareTestDetail) of the central server control database.
    /// </summary>
    public class DeviceHardwareTestDetailRepository : Repository<CentralServerControlContext, DeviceHardwareTestDetail>
    {
    }
}
