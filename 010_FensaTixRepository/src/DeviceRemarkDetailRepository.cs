using FensaTix.Database.Remark;

namespace FensaTix.Repository
{
    /// <summary>
    /// Where a device stood when an entity remark was made on it.
    /// </summary>
    public class DeviceRemarkDetailRepository : Repository<remarkContext, DeviceRemarkDetail>
    {
    }
}
