using System.ComponentModel.DataAnnotations;

namespace FensaTix.Database.CentralServerControl
{
    public partial class DeviceWifiSsidDetail
    {
        /// <summary>
        /// A device has one row: DeviceWifiSsidDetailRepository keeps the serial on update.
        /// </summary>
        [Key]
        public string Serial { get; set; }
    }
}
