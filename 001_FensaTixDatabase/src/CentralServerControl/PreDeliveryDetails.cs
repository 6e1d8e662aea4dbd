using System;
using System.ComponentModel.DataAnnotations;

namespace FensaTix.Database.CentralServerControl
{
    /// <summary>
    /// The pre-delivery result of a device: one row per company serial.
    /// </summary>
    public partial class PreDeliveryDetails
    {
        [Key]
        public string CompanySerial { get; set; }
        public string Grade { get; set; }
        public string Remark { get; set; }
        public DateTime CreatedDateTime { get; set; }
        public long OdooUserId { get; set; }
        public string Details { get; set; }
    }
}
