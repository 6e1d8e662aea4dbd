using System;

namespace VelbeMex.ViewModel
{
    /// <summary>
    /// A remark on a device, with where the device was allocated when it was made.
    /// </summary>
    public class DeviceRemarkVM
    {
        public string CompanySerial { get; set; }
        public string Remark { get; set; }
        public string RemarkType { get; set; }
        public DateTime? RemarkDateTime { get; set; }
        public long? UserId { get; set; }
        public string UserType { get; set; }
        public int? IsInternal { get; set; }
        public long? CurrentAllocatedCompanyId { get; set; }
        public long? CurrentAllocatedBranchId { get; set; }
        public Guid? CurrentAllocatedServerGuid { get; set; }
    }
}
