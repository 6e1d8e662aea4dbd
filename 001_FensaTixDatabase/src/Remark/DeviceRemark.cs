/*
 * A remark on one device by company serial, with its type, time and writer, and the company,
 * branch and server the device was allocated to.
 */
using System;

namespace FensaTix.Database.Remark
{
    public partial class DeviceRemark
    {
        public long Id { get; set; }
        public string CompanySerial { get; set; }
        public string Remark { get; set; }
        public string RemarkType { get; set; }
        public DateTime? RemarkDateTime { get; set; }
        public long? UserId { get; set; }
        public string UserType { get; set; }
        public int? IsInternal { get; set; }
        public long? CurrentAllocatedCompanyId { get; set; }
        public long? CurrentAllocatedBranchId { get; set; }
        public string CurrentAllocatedServerGuid { get; set; }
    }
}
