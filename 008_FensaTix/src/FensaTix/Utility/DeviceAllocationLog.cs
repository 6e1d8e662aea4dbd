namespace FensaTix.Utility
{
    /// <summary>
    /// A device activity whose Action is DeviceAllocation; kept in its own log.
    /// </summary>
    public class DeviceAllocationLog : DeviceActivityLog
    {
    }
}
