using System;
using VelbeMex.Enums;

namespace VelbeMex.ViewModel
{
    /// <summary>
    /// A state change of a device's path map collection.
    /// </summary>
    public class DevicePathmapStatusUpdateRequestVM
    {
        public Guid RequestId { get; set; }
        public string DeviceSerial { get; set; }
        public DevicePathmapUploadStatusEnum State { get; set; }
        public string Remark { get; set; }
        public DateTime CreatedUtcDateTime { get; set; }
    }
}
