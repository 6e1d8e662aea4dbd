using System.ComponentModel.DataAnnotations;

namespace FensaTix.Database.CentralServerControl
{
    /// <summary>
    /// The hardware (black box) test grade and remark of a device: one row per device serial.
    /// </summary>
    public partial class DeviceHardwareTestDetail
    {
        [Key]
        public string DeviceSerial { get; set; }
        public string Grade { get; set; }
        public string Remark { get; set; }
    }
}
