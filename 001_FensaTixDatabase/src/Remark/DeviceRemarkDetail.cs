/*
 * Ties an entity remark, by EntityRemarkId, to the company, branch and server a device was
 * allocated to.
 */
namespace FensaTix.Database.Remark
{
    public partial class DeviceRemarkDetail
    {
        public string Id { get; set; }
        public string EntityRemarkId { get; set; }
        public long? CurrentAllocatedCompanyId { get; set; }
        public long? CurrentAllocatedBranchId { get; set; }
        public string CurrentAllocatedServerGuid { get; set; }
    }
}
